using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a fraction (0 to 1) as the fill of the bar's Image.
/// </summary>
public class UIBarScript : MonoBehaviour {
    private Image barImage;

    public void UpdateValue(float value)
    {
        // SharkSapwner calls this from its Awake, which may run before this script's own.
        if (barImage == null)
        {
            barImage = GetComponent<Image>();
        }
        barImage.fillAmount = value;
    }
}
