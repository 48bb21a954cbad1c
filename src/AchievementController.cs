/*
 * Builds the achievements screen from one server request. Awake reads the stored user id, and
 * Start launches a coroutine that posts it and parses the comma-separated reply into the public
 * stat fields. UpdatePanel then hands those stats to the bio row and to five achievement rows.
 * Each UpdateAcheivement method maps one stat onto a star count from 0 to 3 and a goal-text index
 * from 0 to 2, then shows progress against the top goal.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;



public class AchievementController : MonoBehaviour {
    /// <summary>
    /// Endpoint for the stats request; the reply is read as seven comma-separated fields.
    /// </summary>
    private string URL = VOWServer.APIAssambly.Endpoints.GetAcheivementData;
    public string[] stringFromServer;

    public GameObject Achievement1;
    public GameObject Achievement2;
    public GameObject Achievement3;
    public GameObject Achievement4;
    public GameObject Achievement5;
    public GameObject UserBio;

    public string username;
    public int level;
    public int coins, sapphires, membersInClub, barnLevel, noOfCrops;

    /// <summary>
    /// Each goal list is split once on commas into three entries, indexed 0 to 2 by the colorindex
    /// chosen in the matching update method.
    /// </summary>
    private string [] Acheivement1Text = "Upgrade to Level 10,Upgrade to Level 20,Upgrade to Level 30".Split(','); 
    private string [] Acheivement2Text = "Upgrade to Level 50,Upgrade to Level 75,Upgrade to Level 100".Split(',');
    private string [] Acheivement3Text = "Have 5 Members in your Club,Have 10 Members in your Club,Have 20 Members in your Club".Split(',');
    private string [] Acheivement4Text = "Upgrade Barn to level 3,Upgrade Barn to level 7,Upgrade Barn to level 10".Split(',');
    private string [] Acheivement5Text = "Upgrade any 5 Crops to level 6,Upgrade any 10 Crops to level 6,Upgrade any 20 Crops to level 6".Split(',');




    public string userid;

	// Use this for initialization
	void Awake () {
        // Awake runs before Start, so the id is in place when the request form is built.
        userid = PlayerPrefs.GetString("USER_ID");
	}
	void Start () {

        StartCoroutine(GetDataFromServer());
	}

    IEnumerator GetDataFromServer()
    {
        WWWForm form = new WWWForm();
        form.AddField("userid", userid);
        WWW www = new WWW(URL, form);
        yield return www;

        // Fields are positional: name, level, coins, sapphires, club members, barn level and crop
        // count, so a comma inside the name would shift every later field. A reply with fewer than
        // seven fields or a non-numeric number throws below and ends the coroutine before
        // UpdatePanel runs, so the rows keep their previous contents.
        string [] row = www.text.Split(',');


            username = row[0];
            level = int.Parse(row[1]);
            coins = int.Parse(row[2]);
            sapphires = int.Parse(row[3]);
            membersInClub = int.Parse(row[4]);
            barnLevel = int.Parse(row[5]);
            noOfCrops = int.Parse(row[6]);
        
        
        UpdatePanel();

    }

    void UpdatePanel()
    {
        UserBio.GetComponent<AcheivementUserBioScript>().UpdateText(username, coins, sapphires, level);
        UpdateAcheivement1();
        UpdateAcheivement2();
        UpdateAcheivement3();
        UpdateAcheivement4();
        UpdateAcheivement5();

    }

    public void UpdateAcheivement1()
    {
        // Star and goal index start at 0, which is also what a negative level ends with. Example:
        // level 25 takes the second branch and gives two stars, the third goal text and progress
        // "25/30"; level 35 gives three stars and "35/30".
        int star = 0;
        int colorindex = 0;
       if(level >= 30)
        {
            star = 3;
            colorindex = 2;
        }
        else if(level >= 20 && level < 30)
        {
            
            star = 2;
            colorindex = 2;
        }
        else if(level >= 10 && level < 20)
        {
            star = 1;
            colorindex = 1;
        }
        else if(level>=0 && level < 10)
        {
            star = 0;
            colorindex = 0;
        }
       
            Achievement1.GetComponent<AcheivementButtonsScript>().UpdateText(Acheivement1Text[colorindex], level.ToString() + "/30", star);
  
    }

    public void UpdateAcheivement2()
    {
        int star = 0;
        int colorindex = 0;
        // Levels below 31 match no branch and keep the initial zeros, the same result the last
        // branch would set.
        if (level >= 100)
        {
            star = 3;
            colorindex = 2;
        }
        else if (level >= 75 && level < 100)
        {

            star = 2;
            colorindex = 2;
        }
        else if (level >= 50 && level < 75)
        {
            star = 1;
            colorindex = 1;
        }
        else if (level >= 31 && level < 50)
        {
            star = 0;
            colorindex = 0;
        }

        Achievement2.GetComponent<AcheivementButtonsScript>().UpdateText(Acheivement2Text[colorindex], level.ToString() + "/100", star);

    }

    public void UpdateAcheivement3()
    {
        int star = 0;
        int colorindex = 0;
        // Same pattern for club members: 7 members gives one star, the second goal text and
        // "7/20".
        if (membersInClub >= 20)
        {
            star = 3;
            colorindex = 2;
        }
        else if (membersInClub >= 10 && membersInClub < 20)
        {

            star = 2;
            colorindex = 2;
        }
        else if (membersInClub >= 5 && membersInClub < 10)
        {
            star = 1;
            colorindex = 1;
        }
        else if (membersInClub >= 0 && membersInClub < 5)
        {
            star = 0;
            colorindex = 0;
        }

        Achievement3.GetComponent<AcheivementButtonsScript>().UpdateText(Acheivement3Text[colorindex], membersInClub.ToString() + "/20", star);

    }

    public void UpdateAcheivement4()
    {
        int star = 0;
        int colorindex = 0;
        // A barn level of 3 to 6 earns one star and 10 or more earns three, with progress shown
        // against 10.
        if (barnLevel >= 10)
        {
            star = 3;
            colorindex = 2;
        }
        else if (barnLevel >= 7 && barnLevel < 10)
        {

            star = 2;
            colorindex = 2;
        }
        else if (barnLevel >= 3 && barnLevel < 7)
        {
            star = 1;
            colorindex = 1;
        }
        else if (barnLevel >= 0 && barnLevel < 3)
        {
            star = 0;
            colorindex = 0;
        }

        Achievement4.GetComponent<AcheivementButtonsScript>().UpdateText(Acheivement4Text[colorindex], barnLevel.ToString() + "/10", star);

    }

    public void UpdateAcheivement5()
    {
        int star = 0;
        int colorindex =0;
        // A crop count of 5 is caught by the 5-to-9 branch before the last test, so only 0 to 4
        // reach that test; 12 crops gives two stars and "12/20".
        if (noOfCrops >= 20)
        {
            star = 3;
            colorindex = 2;
        }
        else if (noOfCrops >= 10 && noOfCrops < 20)
        {

            star = 2;
            colorindex = 2;
        }
        else if (noOfCrops >= 5 && noOfCrops < 10)
        {
            star = 1;
            colorindex = 1;
        }
        else if (noOfCrops >= 0 && noOfCrops < 6)
        {
            star = 0;
            colorindex = 0;
        }

        Achievement5.GetComponent<AcheivementButtonsScript>().UpdateText(Acheivement5Text[colorindex], noOfCrops.ToString() + "/20", star);

    }
}
