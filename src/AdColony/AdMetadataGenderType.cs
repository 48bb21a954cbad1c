using UnityEngine;
using UnityEngine.Advertisements;

namespace AdColony
{
    /// <summary>
    /// Gender values for <see cref="AdMetadata.setUserGender(AdMetadataGenderType)"/>.
    /// </summary>
    public enum AdMetadataGenderType
    {
        /// Unknown (or undefined) gender.
        Unknown,

        /// Male.
        Male,

        /// Female.
        Female
    };
}
