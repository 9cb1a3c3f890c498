/*
 * On start, sets the banner backdrop's height to cover the ad banner plus the bottom safe-area
 * inset, keeping its width. The banner size is picked by screen diagonal in inches and converted
 * from dp to pixels using Screen.dpi.
 */
using UnityEngine;

public class BannerBackResizer : MonoBehaviour {
    [SerializeField] private RectTransform bannerBack;

    private void Start()
    {
        var bottomPadding = Screen.safeArea.y;
        var deviceBannerSize = GetDeviceBannerSize();
        // For example, on a 320 dpi phone with safe-area y 0, 50 dp becomes 100 px, and the
        // backdrop height becomes 101.
        var newBannerSize = new Vector2(bannerBack.sizeDelta.x, deviceBannerSize.y + bottomPadding + 1);
        bannerBack.sizeDelta = newBannerSize;
        Debug.Log("Screen DPI: " + Screen.dpi);
        Debug.Log("Banner size: " + deviceBannerSize);
        Debug.Log("Banner back size: " + newBannerSize);
    }

    private Vector2 GetDeviceBannerSize()
    {
        Vector2 bannerSize = Vector2.zero;
        // Screens above 6.5 inches get 728×90 dp; anything smaller gets 320×50.
        if (DeviceDiagonalSizeInInches() > 6.5f)
        {
            bannerSize = GetTabletBannerSize();
        }
        else
        {
            bannerSize = GetPhoneBannerSize();
        }

        return new Vector2(DpToPx(bannerSize.x), DpToPx(bannerSize.y));
    }

    private Vector2 GetTabletBannerSize()
    {
        return new Vector2(728, 90);
    }

    private Vector2 GetPhoneBannerSize()
    {
        return new Vector2(320, 50);
    }

    private int DpToPx(float dp)
    {
        // The dp value is truncated before scaling, and 160 dpi maps one dp to one pixel.
        return (int)(((int)dp) * (Screen.dpi / 160));
    }

    private float DeviceDiagonalSizeInInches()
    {
        float screenWidth = Screen.width / Screen.dpi;
        float screenHeight = Screen.height / Screen.dpi;
        float diagonalInches = Mathf.Sqrt(Mathf.Pow(screenWidth, 2) + Mathf.Pow(screenHeight, 2));

        Debug.Log("Getting device inches: " + diagonalInches);

        return diagonalInches;
    }
}
