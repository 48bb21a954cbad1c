/*
 * Refreshes the leaderboard each time the object is enabled. It starts a coroutine that recomputes
 * and uploads the user's score, downloads the board, and writes up to 100 rows into preassigned
 * entries. On first activation Unity runs OnEnable and then Start, so both fetches happen at that
 * point. The score upload is not awaited, so it and the board download can finish in either order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class LeaderBoardController : MonoBehaviour
{
    public string[] stringFromServer;
    public GameObject[] UserInfoList;
    private FVPlayerDataAdapter PlayerDataAdapter;

    public string userid;
    
    void Awake()
    {
        userid = PlayerPrefs.GetString("USER_ID");
    }

    IEnumerator Start()
    {

        StartCoroutine(CalculateScoreAndPushToServer());
        WWW itemsData = new WWW("http://api.game.example/API-V3/GetLeaderboard.php");
        yield return itemsData;
        stringFromServer = itemsData.text.Split('%');
        PrintDataToCanvas();
    }
    IEnumerator OnEnable()
    {
        StartCoroutine(CalculateScoreAndPushToServer());
        WWW itemsData = new WWW("http://api.game.example/API-V3/GetLeaderboard.php");
        yield return itemsData;
        stringFromServer = itemsData.text.Split('%');
        PrintDataToCanvas();
    }


    void PrintDataToCanvas()
    {

        // Records are split on '%' and fields on ','. A record with fewer than four fields, such
        // as the empty piece after a trailing '%', is skipped but still uses up its slot and its
        // rank.
        for (int i = 0; i < 100 && i < stringFromServer.Length && i < UserInfoList.Length; i++)
        {
            string[] row = stringFromServer[i].Split(',');
            if (row.Length < 4)
                continue;

            UserInfoList[i].GetComponent<UserInfoBarScript>().UpdateText((i+1).ToString(), row[2], row[1], row[3]);
        }


    }

    IEnumerator CalculateScoreAndPushToServer()
    {
        WWWForm form = new WWWForm();
        form.AddField("userid", userid);
        WWW www = new WWW("http://api.game.example/API-V3/GetUserDataForUpdatingScore.php", form);
        yield return www;
        string[] row = www.text.Split(',');
        // This is integer division: fields 10, x, 20 and 5 give (300 + 600 + 150) / 100 = 10.
        int new_Score = (30 * int.Parse(row[0]) + 30 * int.Parse(row[2]) + 30 * int.Parse(row[3])) / 100;
        WWWForm form1 = new WWWForm();
        form1.AddField("userid", userid);
        form1.AddField("score", new_Score);
        WWW www1 = new WWW("http://api.game.example/API-V3/UpdateScoreInDataBase.php", form1);
        yield return www1;



    }


}
