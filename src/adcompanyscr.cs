/*
 * Each frame, writes an ad network name into txt, chosen by the stored advcnt preference; values
 * outside 0 to 4 leave the text unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class adcompanyscr : MonoBehaviour {


	public Text txt;

	void Start () {
		
	}

	void Update () {
		switch (PlayerPrefs.GetInt ("advcnt")) {
		case 0:
			txt.text = "Unity";
			break;
		case 1:
			txt.text = "applovin";
			break;
		case 2:
			txt.text = "vungle";
			break;
		case 3:
			txt.text = "CB";
			break;
		case 4:
			txt.text = "adcolony";
			break;
		}
	}
}
