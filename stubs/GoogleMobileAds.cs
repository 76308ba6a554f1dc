// Stand-in for the ad service's API (GoogleMobileAds.Api): the banner loads, shows and hides, and
// says so in the log. No ad is fetched.
namespace GoogleMobileAds.Api
{
    public enum AdPosition { Top, Bottom }

    public class AdSize
    {
        public readonly int Width;
        public readonly int Height;

        public AdSize(int width, int height) { Width = width; Height = height; }
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() { return new AdRequest(); }
        }
    }

    public class BannerView
    {
        readonly string description;

        public BannerView(string adUnitId, AdSize size, AdPosition position)
        {
            description = size.Width + "x" + size.Height + " banner at the " + position.ToString().ToLowerInvariant();
        }

        public void LoadAd(AdRequest request) { UnityEngine.Engine.Log("ads", description + " loaded"); }
        public void Show() { UnityEngine.Engine.Log("ads", description + " shown"); }
        public void Hide() { UnityEngine.Engine.Log("ads", description + " hidden"); }
    }
}
