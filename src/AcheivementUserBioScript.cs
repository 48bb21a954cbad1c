/*
 * Writes a player's name, coins, sapphires and level into four text fields, logging the name to
 * the console first.
 */
using UnityEngine;
using UnityEngine.UI;

public class AcheivementUserBioScript : MonoBehaviour {

    public Text NameText;
    public Text CoinsText;
    public Text SapphiresText;
    public Text LevelText;
    

    public void UpdateText(string name, int coins, int sapphires , int level)
    {
        Debug.Log(name);
        NameText.text = name;
        CoinsText.text = coins.ToString();
        SapphiresText.text = sapphires.ToString();
        LevelText.text = level.ToString();
    }

}
