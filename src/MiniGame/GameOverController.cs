/*
 * Fills in and shows the end-of-game panel with score, coins and XP, and completes the additive
 * session when exit is pressed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace MiniGame
{
    public class GameOverController : MonoBehaviour
    {
        public Text scoreText;

        public Text xpText;

        private string score;

        public string reloadSceneName;

        public void SetEnable(int hitcount, int coins, int xp)
        {
            gameObject.SetActive(true);
            string text = hitcount.ToString();
            scoreText.text = "Score: " + text + " Coins : " + coins.ToString();
            xpText.text = "You have been awarded with " + xp.ToString() + " xp!";
        }

        public void OnClickNext()
        {
        }
        public void OnClickExit()
        {
            FVApplication.instance.m_additiveSession.OnCompleted();
        }
    }
}
