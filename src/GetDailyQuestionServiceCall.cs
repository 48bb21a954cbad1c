/*
 * Fetches the day's quiz question for a user, with its answer choices plus coin and XP values.
 * Init registers the nested Response as the reply type, and Response holds a Question and a list
 * of Answer objects, each mapped by JsonProperty keys. DailyQuizSetAnswerServiceCall sends
 * Response.QuestionID back under the same user_question_id key.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// Returns a question for the daily quiz
/// </summary>
public class GetDailyQuestionServiceCall : ServiceCallBase
{
    MonoBehaviour m_mono;

    public GetDailyQuestionServiceCall(MonoBehaviour mono)
    {
        m_mono = mono;
    }

    public override void Reset()
    {
        m_responseHandler.Reset();
    }

    public void Init(string userID, string accessKey, Action<System.Object> onResponseRecievedCallback)
    {
        this.Init(onResponseRecievedCallback);
        m_responseHandler = new ResponseHandler();
        m_responseHandler.Init(typeof(Response), OnRequestCompleted);
        m_request = new UniWWWKit.WWWPostRequest("https://api.game-server.example/API-V3/rest.php?methodName=user.getDailyQuestion", m_mono, m_responseHandler);
        m_request.AddField("applicationKey", "YOUR_APPLICATION_KEY");
        m_request.AddField("accessToken", accessKey);
        m_request.AddField("userId", userID);
        m_requestHandler = new UniWWWKit.WWWPostRequestHandler(m_request, 60.0f);
    }


    #region Inherited Classes

    /// <summary>
    /// Question text and its ID; the ID comes from the camelCase key questionId, unlike the
    /// snake_case keys elsewhere.
    /// </summary>
    public class Question
    {
        int questionID;
        string questionTitle;

		public Question () { }

        
        [JsonProperty("questionId")]
        public int QuestionID
        {
            get
            {
                return questionID;
            }

            set
            {
                questionID = value;
            }
        }


        [JsonProperty("title")]
        public string QuestionTitle
        {
            get
            {
                return questionTitle;
            }

            set
            {
                questionTitle = value;
            }
        }
    }

        
    /// <summary>
    /// One answer choice, read from answer_id and answer_title; the parameterless constructor lets
    /// the deserializer create each list entry.
    /// </summary>
    public class Answer
    {
        int answerID;
        string answerTitle;
			
		public Answer () { }
        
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

        [JsonProperty("answer_title")]
        public string AnswerTitle
        {
            get
            {
                return answerTitle;
            }

            set
            {
                answerTitle = value;
            }
        }        
    }

    public class Response 
    {
        /// <summary>
        /// question starts null and stays null if the reply has no question key; answers starts as
        /// an empty list.
        /// </summary>
        Question question;
        List<Answer> answers = new List<Answer>();

        int userQuestionID;
        int coins, xp;
			
		public Response () { }
        
        [JsonProperty("question")]
        public Question Question
        {
            get
            {
                return question;
            }

            set
            {
                question = value;
            }
        }

        /// <summary>
        /// The JSON key is the singular "answer", but the reply must carry an array there to fill
        /// this list.
        /// </summary>
        [JsonProperty("answer")]
        public List<Answer> Answers
        {
            get
            {
                return answers;
            }

            set
            {
                answers = value;
            }
        }

        /// <summary>
        /// Filled from user_question_id and kept separate from Question.QuestionID, which reads
        /// questionId.
        /// </summary>
        [JsonProperty("user_question_id")]
        public int QuestionID
        {
            get
            {
                return userQuestionID;
            }

            set
            {
                userQuestionID = value;
            }
        }

        /// <summary>
        /// Coins and XP default to 0 when their keys are missing.
        /// </summary>
        [JsonProperty("coins")]
        public int Coins
        {
            get
            {
                return coins;
            }

            set
            {
                coins = value;
            }
        }

        [JsonProperty("xp")]
        public int XP
        {
            get
            {
                return xp;
            }

            set
            {
                xp = value;
            }
        }
    }
        
    #endregion
}
