/*
 * Submits the answer chosen for a daily quiz question and reads back whether it was correct. The
 * question ID is sent under the user_question_id key, the same key that
 * GetDailyQuestionServiceCall.Response reads into its QuestionID. The reply fills the nested
 * Response from three JSON keys.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;

/// <summary>
/// Sends the answer to a daily quiz question
/// </summary>
public class DailyQuizSetAnswerServiceCall : ServiceCallBase
{
    MonoBehaviour m_mono;

    public DailyQuizSetAnswerServiceCall(MonoBehaviour mono)
    {
        m_mono = mono;
    }

    /// <summary>
    /// Forwards to the current response handler, which each Init call replaces with a new one.
    /// </summary>
    public override void Reset()
    {
        m_responseHandler.Reset();
    }

    public void Init(string userID, string accessKey,
		int questionID, int answerID,
		Action<System.Object> onResponseRecievedCallback)
    {
        this.Init(onResponseRecievedCallback);
        m_responseHandler = new ResponseHandler();
        m_responseHandler.Init(typeof(Response), OnRequestCompleted);
        m_request = new UniWWWKit.WWWPostRequest("https://api.game-server.example/API-V3/rest.php?methodName=user.answerDailyQuestion", m_mono, m_responseHandler);
        m_request.AddField("applicationKey", "YOUR_APPLICATION_KEY");
        m_request.AddField("accessToken", accessKey);
        m_request.AddField("userId", userID);
		// questionID and answerID are both sent as plain integers under these keys.
		m_request.AddField("user_question_id", questionID);
		m_request.AddField("answer", answerID);
        m_requestHandler = new UniWWWKit.WWWPostRequestHandler(m_request, 60.0f);
    }

    #region Inherited Classes

    /// <summary>
    /// Holds the submitted answer ID, a correctness flag and the correct answer ID. The
    /// parameterless constructor lets the deserializer create it.
    /// </summary>
    public class Response 
    {
        int answerID;
        bool isCorrect;
        int correctAnswerID;
			
		public Response () { }
        
        [JsonProperty("answer_id")]
        public int AnswerID
        {
            get
            {
                return answerID;
            }

            set
            {
                answerID = value;
            }
        }

        /// <summary>
        /// A reply without is_correct leaves this false, so a missing key reads as a wrong answer.
        /// </summary>
        [JsonProperty("is_correct")]
        public bool IsCorrect
        {
            get
            {
                return isCorrect;
            }

            set
            {
                isCorrect = value;
            }
        }

        /// <summary>
        /// Left at 0 if correct_answer_id is absent from the reply.
        /// </summary>
        [JsonProperty("correct_answer_id")]
        public int CorrectAnswerID
        {
            get
            {
                return correctAnswerID;
            }

            set
            {
                correctAnswerID = value;
            }
        }
    }
        
    #endregion
}
