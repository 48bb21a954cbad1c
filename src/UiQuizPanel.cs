/*
 * Daily quiz popup. Init fills the question text and four answer buttons and shows the reward
 * values. An answer click sends the choice to the server behind a loading screen. The server's
 * response colours the buttons and, after 1.5 seconds, swaps to the correct or wrong result panel.
 * Collect refreshes user data before closing, while OK hides the answer buttons and closes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiQuizPanel : UiPopupBase {

    public GameObject questionPanel;
    public GameObject correctResultPanel;
    public GameObject wrongResultPanel;
    public GameObject blockerPanel;

    public Text questionTxt;
    public List<Button> answerBtns;
    
    public Text rewardCoinTxt;
    public Text rewardXPTxt;

    private int userQusId;
    private int correctAnsId;

    private int rewardCoins;
    private int rewardXp;

    private int selectedButtonID;
    private int selectedAnswerID;
    private bool isAnswerCorrect;
    

    public Sprite redBtn;
    public Sprite greenBtn;
    GetDailyQuestionServiceCall.Response questionData;

    public void Init(GetDailyQuestionServiceCall.Response questionData)
    {
        this.questionData = questionData;

        questionTxt.text = questionData.Question.QuestionTitle;
        // Exactly four answers are expected; more answers than entries in answerBtns would index
        // past the list.
        QDebug.Assert(questionData.Answers != null && questionData.Answers.Count == 4);
        for (int i = 0; i < questionData.Answers.Count; i++)
        {
            answerBtns[i].transform.GetComponentInChildren<Text>().text = questionData.Answers[i].AnswerTitle;
            answerBtns[i].gameObject.SetActive(true);
        }

        questionPanel.SetActive(true);
        correctResultPanel.SetActive(false);
        wrongResultPanel.SetActive(false);
        blockerPanel.SetActive(false);

        rewardCoins = questionData.Coins;
        rewardCoinTxt.text = rewardCoins.ToString();

        rewardXp = questionData.XP;
        rewardXPTxt.text = rewardXp.ToString();
        FVApplication.instance.m_audioManager.Play(AudioConstants.SoundName.SFX_QUIZ_POPUP);
    }

    /// <summary>
    /// answerId is a button index into Answers, not an AnswerID; with AnswerIDs 11, 12, 13 and 14,
    /// clicking button 2 sends 13.
    /// </summary>
    public void OnAnswerClick(int answerId)
    {
        selectedButtonID = answerId;
        selectedAnswerID = questionData.Answers[answerId].AnswerID;
        FVApplication.instance.EnableMiniLoadingScreen(true);
        FVApplication.instance.m_serviceCallManager.SetAnswerDailyQuestion(questionData.QuestionID, questionData.Answers[answerId].AnswerID,(obj)=> {OnAnsweredResponse(obj); });

    }

    public void OnAnsweredResponse(object obj)
    {
        FVApplication.instance.EnableMiniLoadingScreen(false);
        QDebug.Assert(obj != null && obj is DailyQuizSetAnswerServiceCall.Response);
        DailyQuizSetAnswerServiceCall.Response ansresponse = (DailyQuizSetAnswerServiceCall.Response)obj;

        isAnswerCorrect = ansresponse.IsCorrect;
        if (ansresponse.IsCorrect)//We got Right answer
        {
            answerBtns[selectedButtonID].transform.GetComponent<Image>().sprite = greenBtn;
            // The blocker panel stays shown until AfterAnswerResponse hides it.
            blockerPanel.SetActive(true);
        }
        else
        {
            // Finds which button holds the correct AnswerID; if none matches, only the chosen
            // button is marked. For example, correct id 11 turns button 0 green while a chosen
            // button 2 turns red.
            int tempBtnId = -1;
            for (int i = 0; i < questionData.Answers.Count; i++)
            {
                if ( questionData.Answers[i].AnswerID == ansresponse.CorrectAnswerID)
                {
                    tempBtnId = i;
                    break;
                }
            }
            if (tempBtnId > -1)
            {
                answerBtns[tempBtnId].transform.GetComponent<Image>().sprite = greenBtn;
            }
            answerBtns[selectedButtonID].transform.GetComponent<Image>().sprite = redBtn;
            blockerPanel.SetActive(true);
        }
        // Invoked by name, so renaming AfterAnswerResponse breaks this delayed call without a
        // compile error.
        Invoke("AfterAnswerResponse", 1.5f);

    }

    void AfterAnswerResponse()
    {
        correctResultPanel.SetActive(isAnswerCorrect);
        wrongResultPanel.SetActive(!isAnswerCorrect);

        if (isAnswerCorrect)
        {
            FVApplication.instance.m_audioManager.Play(AudioConstants.SoundName.SFX_QUIZ_RIGHT_ANSWER);
        }
        else
        {
            FVApplication.instance.m_audioManager.Play(AudioConstants.SoundName.SFX_QUIZ_WRONG_ANSWER);
        }

        questionPanel.SetActive(false);
        blockerPanel.SetActive(false);
    }

    public void OnCollectClick()
    {

        // The panel closes only when the refresh callback runs.
        FVApplication.instance.m_session.m_myPlayerDataAdapter.RefreshUserData(()=> {
            Debug.Log("Reward Added........");
            OnCloseClick();
        });

    }

    public void OnOkClick()
    {
        for (int i = 0; i < answerBtns.Count; i++)
        {
            answerBtns[i].gameObject.SetActive(false);
        }
        OnCloseClick();
    }

    public void OnCloseClick()
    {
        isAnswerCorrect = false;
        Destroy(gameObject);
    }
}
