using System;
using UnityEngine;
using UnityEngine.UI;

public class watchadtimer : MonoBehaviour {

    public Text t_text;

    private DateTime noadstill;

    private TimeSpan timeleft;

    private float timetoplay = 15f;

    // Use this for initialization
    void Start () {
       
    

        // Records the first-run UTC time only once; later starts keep the stored value.
        if (!PlayerPrefs.HasKey("noadbin"))
        {
            noadstill = QServerTime.GetUTC;

            // PlayerPrefs has no long setter, so the binary DateTime is saved as a decimal string.
            long temp = noadstill.ToBinary();

            PlayerPrefs.SetString("noadbin", temp.ToString());
            PlayerPrefs.Save();
        }
    }
	
	// Update is called once per frame
	void Update () {

        long temp = 0;
        // Re-read from prefs every frame, so an external change to the key shows at once.
        temp = Convert.ToInt64(PlayerPrefs.GetString("noadbin"));
        noadstill = DateTime.FromBinary(temp);

        // The whole date and time are compared, so a cooldown that ends after midnight counts down
        // across it.
        timeleft = noadstill - QServerTime.GetUTC;

        t_text.text = string.Format("{0:00}:{1:00}:{2:00}", timeleft.Hours, timeleft.Minutes, timeleft.Seconds);

    }

   
}
