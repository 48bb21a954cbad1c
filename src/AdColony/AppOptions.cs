// Stand-in for AdColony's AppOptions: app-wide settings given to Ads.Configure (kept beside the first commit's AdColony enums in src/, since it holds an AdOrientationType).
namespace AdColony
{
    public class AppOptions
    {
        public AdOrientationType AdOrientation;
    }
}
