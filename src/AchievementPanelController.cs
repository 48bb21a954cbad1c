using UnityEngine;
using Q.UtilityClasses;
using Q.Game;
using UnityEngine.UI;
using Q.Controllers;

/// <summary>
/// Empty class with no members.
/// </summary>
public class AchievementPanelController
{
}
