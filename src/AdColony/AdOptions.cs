// Stand-in for AdColony's AdOptions: per-request settings given to Ads.RequestInterstitialAd (kept in src/ beside Ads and AppOptions).
namespace AdColony
{
    public class AdOptions
    {
        public bool ShowPrePopup;
        public bool ShowPostPopup;
    }
}
