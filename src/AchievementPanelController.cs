/*
 * Declares a class with no members, so it holds no state.
 */
using UnityEngine;
using Q.Game;
using UnityEngine.UI;

public class AchievementPanelController
{
}
