using UnityEngine;
using UnityEngine.Advertisements;
using System.Runtime.InteropServices;

namespace AdColony
{
    /// <summary>
    /// In-Ad IAP Engagement type.
    /// </summary>
    public enum AdsIAPEngagementType
    {
        /// IAP Engagement on End Screen. 
        AdColonyIAPEngagementEndCard,

        /// IAP Engagement on top of ad. 
        AdColonyIAPEngagementOverlay
    }
}
