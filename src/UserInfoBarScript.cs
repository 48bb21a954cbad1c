/*
 * Writes the given rank, name, coins and score strings into the four labels of a player info bar.
 */
using UnityEngine;
using UnityEngine.UI;

public class UserInfoBarScript : MonoBehaviour
{
    public Text RankText;
    public Text NameText;
    public Text CoinsText;
    public Text ScoreText;

    public void UpdateText(string rank, string name, string coins, string score)
    {
        RankText.text = rank;
        NameText.text = name;
        CoinsText.text  = coins;
        ScoreText.text  = score;
    }
}
