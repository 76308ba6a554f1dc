using UnityEngine;
using GoogleMobileAds.Api;


/// <summary>
/// Singleton holding the bottom banner. BannerManagerLoader creates one only while instance is
/// null.
/// </summary>
public class AddManager : MonoBehaviour {
    public static AddManager instance =null;

    private BannerView bannerView;


    void Awake()
    {
        if (instance == null)
        { //if not, set instance to this
            instance = this;
        }
        // If instance already exists and it's not this:
        else if (instance != this)
        {
            Destroy(gameObject); //Then destroy this. This enforces our singleton pattern, meaning there can only ever be one instance of an AddManager.
        }

        //Sets this to not be destroyed when reloading scene
        DontDestroyOnLoad(gameObject);
        // The banner is requested in every Awake. A failed request leaves bannerView null instead
        // of throwing.
        RequestBanner();

    }



    /// <summary>
    /// With no banner, show and hide only log an error, so callers need no null check of their own.
    /// </summary>
    public void showBanner(){
        if (null != bannerView)
            bannerView.Show();
        else
            Debug.LogErrorFormat("B A N N E R   N U L L");
    }

    public void hideBanner(){
        if (null != bannerView)
            bannerView.Hide();
        else
            Debug.LogErrorFormat("B A N N E R   N U L L");
    }

    private void RequestBanner()
    {
        string adUnitId = "<ADMOB_BANNER_AD_UNIT_ID>";
        try
        {
            // Create a 320x40 banner at the bottom of the screen.
            bannerView = new BannerView(adUnitId, new AdSize(320, 40), AdPosition.Bottom);

            // Load a banner ad.
            AdRequest request = new AdRequest.Builder().Build();
            bannerView.LoadAd(request);
        }
        catch (System.Exception e)
        {
            // Cleared so a half-built view is never shown or hidden.
            bannerView = null;
            Debug.LogErrorFormat("B A N N E R  C R A P {0}", e.Message);
        }
    }
}
