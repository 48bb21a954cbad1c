using UnityEngine;
using UnityEngine.Advertisements;

namespace AdColony
{
    /// <summary>
    /// Marital status type value for <see cref="AdMetadata.setUserMaritalStatus(AdMetadataMaritalStatusType)"/>.
    /// </summary>
    public enum AdMetadataMaritalStatusType
    {
        /// Unknown (or undefined) marital status.
        Unknown,

        /// Single.
        Single,

        /// Married.
        Married
    };
}
