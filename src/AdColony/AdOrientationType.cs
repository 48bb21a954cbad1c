using UnityEngine;
using UnityEngine.Advertisements;

namespace AdColony
{
    /// <summary>
    /// Video orientation type options for <see cref="AdColonyManager.UpdateAppOptions(System.Boolean, AdOrientationType)"/>
    /// and <see cref="AdColonyManager.UpdateAppOptions(AdMetadata, AdOrientationType)"/> to query.
    /// </summary>
    public enum AdOrientationType
    {
        /// User's portrait orientation. 
        AdColonyOrientationPortrait,

        /// User's landscape orientation. 
        AdColonyOrientationLandscape,

        /// User's current orientation. 
        AdColonyOrientationAll
    }
}
