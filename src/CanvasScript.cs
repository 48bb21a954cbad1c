/*
 * Shows or hides the leaderboard and achievement panels by toggling their GameObjects active, with
 * one public handler per button; both panel fields must be assigned in the inspector.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms;


public class CanvasScript : MonoBehaviour
{
	public GameObject LeaderBoardPanel;
	public GameObject AcheivementPanel;

	public void LeaderboardButton()
	{
		LeaderBoardPanel.SetActive(true);
	}

	public void AchievementButton()
	{
		AcheivementPanel.SetActive(true);
	}

	public void LeaderboardCloseButton()
	{
		LeaderBoardPanel.SetActive(false);
	}

	public void AchievementCloseButton()
	{
		AcheivementPanel.SetActive(false);
	}
}
