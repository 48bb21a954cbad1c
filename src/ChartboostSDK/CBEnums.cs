using UnityEngine;
using UnityEngine.Advertisements;

namespace ChartboostSDK
{
    /// <summary>
    ///     Values open for the app override status bar behavior for modal and full-screen take-overs.
    /// </summary>
    public enum CBStatusBarBehavior 
    {
    	// Follow the app's behavior, don't force the behavior anyways.
    	Ignore, 
    	// Respect the app's preferences with regard to the status bar when it comes to hiding soft buttons only.
    	RespectButtons,
    	// Respect the app's preferences with regard to the status bar.
    	Respect 
    };

	/// <summary>
	///     Values that represent the different reasons a click on an impression may fail.
    /// </summary>
	public enum CBClickError 
	{
		/// <summary>
		///		An error occured because attempting to create a URL with a URI from the server failed.
		/// </summary>
		UriInvalid,
		/// <summary>
		///		An error occurred because the device could not open the URL via a URI from the server.
		/// </summary>
		UriUnrecognized,
		/// <summary>
		///		An error that occurs when a user fails to resolve the age gate while interacting with an ad click URI from the server.
		/// </summary>
		AgeGateFailure,
		/// <summary>
		///		An error internal to the SDK or the backend occurred.
		/// </summary>
		Internal,
	};

    /// <summary>
    /// Level type value for <see cref="ReportLevelAchieved(CBLevelType, string)"/>.
    /// </summary>
    public enum CBLevelType 
    {
        /// Analogs to a "stage"
        ///
        /// This level type is likely to be appropriate for games with maps that contain paths,
        /// when a user is progressing to a different map, or moving forward or backward along,
        /// a path where there may be dead-ends that would result in a reset.
        ///
        /// Example usage: 1 for "Stage 1", 2 for "Stage 2", 1 for "1-1", 1 for "1-2", 2 for "2-1", 2 for "2-2"
        HIGHEST_LEVEL_REACHED = 1,
        /// This level type is likely to be appropriate for games with maps that can be navigated freely,
        /// where completing a level or achieving a certain state in a topology or grid usually unlocks more
        /// of the map, especially if the game also utilizes another level type, such as CHARACTER_LEVEL.
        CURRENT_AREA = 2,
        /// This level type is likely to be appropriate for games that have experience levels for a user's character
        /// or if there are single-level levels in a game, so that progress in the single-level sequence
        /// can be tracked over time.
        CHARACTER_LEVEL = 3,
        /// This level type is likely to be appropriate for things that don't fit any of the other categories,
        /// where a value that would be sent to this type should always be increasing  over time due
        /// to game events that are milestones for that game. This level may never decrease no matter
        /// what is going on during gameplay.
        OTHER_SEQUENTIAL = 4,
        /// This level type is likely to be appropriate for things that don't fit any of the other categories,
        /// where a value that would be sent to this type can increase and decrease during gameplay, and progress
        /// reported here has to do with an actual level in a game.
        OTHER_NONSEQUENTIAL = 5,
    };
}
