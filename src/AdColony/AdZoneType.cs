using UnityEngine;
using UnityEngine.Advertisements;

namespace AdColony
{
    /// <summary>
    /// Ad Zone Type options for <see cref="AdColonyAds.ZoneIdForType"/>
    /// and <see cref="AdColonyAds.NativeAdAvailableVideo"/> to query
    /// the type of an <see cref="AdColonyAds"/> object.
    /// </summary>
    public enum AdZoneType
    {
        /// Used for fullscreen interstitial ads. 
        AdColonyZoneTypeInterstitial,

        /// Used for banner ads. 
        AdColonyZoneTypeBanner,

        /// Used for native ads. <see cref="AdColonyManager.NativeAdAvailableVideo(string)"/>
        /// to query whether a video is available.
        AdColonyZoneTypeNative
    }
}
