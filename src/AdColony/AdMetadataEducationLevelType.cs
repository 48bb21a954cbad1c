using UnityEngine;
using UnityEngine.Advertisements;

namespace AdColony
{
    /// <summary>
    /// Education level values for <see cref="AdMetadata.setUserEducation(AdMetadataEducationLevelType)"/>.
    /// </summary>
    public enum AdMetadataEducationLevelType
    {
        /// Unknown (or undefined) education level.
        Unknown,

        /// Pre elementary and elementary (to grade 10 or below).
        GradeSchool,

        /// Senior high school (11th and 12th grade).
        SomeHighSchool,

        /// High school diploma, alternate high school diploma and GED.
        HighSchool,

        /// Some college or higher education.
        SomeCollege,

        /// Associate degree or bachelor's degree.
        AssociateDegree,

        /// Bachelor's degree.
        BachelorDegree,

        /// Graduate degree, professional degree and doctorate.
        GraduateDegree
    }
}
