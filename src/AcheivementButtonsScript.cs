/*
 * Fills one achievement row with a goal text, a progress string and a star sprite chosen by index,
 * so stars needs an entry for every count passed in (0 to 3).
 */
using UnityEngine;
using UnityEngine.UI;

public class AcheivementButtonsScript : MonoBehaviour {

    public Text AcheivementContentText;
    public Text CurrentStatus;
    public GameObject starPanel;
    public Sprite[] stars;

    public void UpdateText(string AcheivementContent, string CurrentStatusFromMain, int starsCount)
    {
        AcheivementContentText.text = AcheivementContent;
        CurrentStatus.text = CurrentStatusFromMain;
        starPanel.GetComponent<Image>().sprite = stars[starsCount];
    }

}
