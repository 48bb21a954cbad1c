/*
 * Runs a timed arithmetic quiz in which a row of moles rise and sink with candidate answers, and
 * the player taps the one showing the correct result. Init shows the start popup, and its play
 * callback runs StartGame. StartGame resets the score and lists, picks a crop sprite, sets the
 * difficulty and starts the clock. A Status field drives each round: Update turns Init into a new
 * question, DecideQuestion and ArrangeQuestion build the question and options, coroutines slide
 * the question in and launch the moles, and OnClickMole judges the tap. A right answer returns to
 * Init after a second; a wrong answer or the clock's GameEnd event shows the game-over popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace Farming.Maths
{
    public class GameController : MonoBehaviour
    {
        /// <summary>
        /// Chosen in the inspector; SetDifficulty turns it into difficultyLevel when a game starts.
        /// </summary>
        public enum GameMode        
        {
            Easy = 0,
            Medium = 1,
            Hard = 2
        }
        
        /// <summary>
        /// Default for gameDuration, which StartGame passes to clock.StartTimer; the inspector can
        /// override gameDuration.
        /// </summary>
        public const int GAME_DURATION = 60;
        public GameObject startPopup;
        public GameObject endPopup;
        /// <summary>
        /// Set to 0.5, 1.5 or 3 by mode. Scaled operands become n + n * difficultyLevel / 4,
        /// truncated, so 100 becomes 112 on Easy, 137 on Medium and 175 on Hard.
        /// </summary>
        private float difficultyLevel;
        private TimeSpan timeRemaining;

        public Text pointsText;
        public Text timeRemainingText;
        public string countdownseconds;
        public TypeStatus typeStatus;
        public Status status;
        public AnswerStatus answerStatus;
        public GameStatus gameStatus;
        public Image rightMarkObj;
        public Image wrongMarkObj;
        public Text questionText;
        public Text answerText;
        /// <summary>
        /// Correct result of the current question. DecideQuestion, ValidateDivision,
        /// ArrangeQuestion and AnswerValidate all read or write it.
        /// </summary>
        private float answerValue;
        public List<MoleController> molesList = new List<MoleController>();
        /// <summary>
        /// Numbers whose moles are currently up (On) and down (Off). MoleController edits both
        /// lists so that a rising mole can take over a number that has just sunk.
        /// </summary>
        public List<float> moleListAnsOn = new List<float>();
        public List<float> moleListAnsOff = new List<float>();
        /// <summary>
        /// Five distractors plus the correct answer, shuffled; EnableMole gives entry i to mole i.
        /// </summary>
        public List<float> answersList = new List<float>();
        public Transform QuestionObj;
        public Transform CentrePosObj;
        public Transform questPosObj;
        /// <summary>
        /// Questions numbered below this limit get only addition or subtraction.
        /// </summary>
        int easyQuestLimit = 5;
        /// <summary>
        /// Update increments this before it builds each question, so the first question sees 1.
        /// </summary>
        private int questionCount;
        public Text uiText;
        public Text uiTextQuestion;
        private GameObject GameStartPopup;
        public int gameDuration = GAME_DURATION;
        public Clock clock;
        /// <summary>
        /// Score, static so every instance shares it; StartGame resets it and each right answer
        /// adds 10.
        /// </summary>
        public static int hitCount = 0;
        public GameMode gameMode;

        /// <summary>
        /// Index of the last crop picked; SetSprite redraws until it gets a different one.
        /// </summary>
        [SerializeField]
        private int typeSelected;
        private FVMiniGameSession session;

        /// <summary>
        /// Must run before play: it sets the prefix that DecideQuestion puts in front of each
        /// question, and it stores the session that both game-over paths use.
        /// </summary>
        public void Init(UiMiniGamePopup.eMiniGameNames miniGame)
        {
            uiTextQuestion.text = "How much is";
            session = FVApplication.instance.m_additiveSession as FVMiniGameSession;
            GameStartPopup = session.ShowMiniGameStartPopup(startPopup, miniGame, OnClickPlay);
        }

        private void Reload()
        {
            SceneManager.LoadScene("MG_FarmingMath");
        }

        public void OnClickExit()
        {
            FVApplication.instance.m_additiveSession.OnCompleted();
        }

        public void OnClickPlay()
        {
            StartGame();
        }

        void StartGame()
        {
            hitCount = 0;
            pointsText.text = "0";
            moleListAnsOn.Clear();
            moleListAnsOff.Clear();
            gameStatus = GameStatus.Default;
            questionCount = 0;
            Inited();
            SetDifficulty();
            answersList.Clear();
            // Setting Init last hands control to Update, which builds the first question on a
            // later frame.
            status = GameController.Status.Init;
            clock.StartTimer(gameDuration);
            // Ends the game when the clock raises GameEnd; DisplayGameOverPopup does nothing if
            // the game is already over.
            Clock.GameEnd += DisplayGameOverPopup;
        }

        /// <summary>
        /// Picks a crop, then parks the question panel 500 units above its resting point and each
        /// mole 450 below its anchor so both can tween into view.
        /// </summary>
        void Inited()
        {
            SetSprite();
            QuestionObj.position = new Vector3(QuestionObj.position.x, questPosObj.position.y + 500, QuestionObj.position.z);
            ResetTickMarks();
            for(int i = 0; i < molesList.Count; i++)
            {
                molesList[i].moleObj.transform.position = new Vector3(molesList[i].posObj.position.x, molesList[i].posObj.position.y - 450, molesList[i].posObj.position.z);
                // Reads typeStatus, so SetSprite must run before this loop.
                molesList[i].SetSprite();
            }
        }

        /// <summary>
        /// Draws 0–2 and recurses until the draw differs from typeSelected, so each game uses a
        /// different crop from the last. For example, with typeSelected 1 a draw of 1 recurses and
        /// a draw of 2 picks Onion.
        /// </summary>
        void SetSprite()
        {
            int val = UnityEngine.Random.Range(0, 3);
            if (val != typeSelected)
            {
                typeSelected = val;
                switch (typeSelected)
                {
                    case 0:
                        typeStatus = TypeStatus.Apple;
                        break;
                    case 1:
                        typeStatus = TypeStatus.Capsicum;
                        break;
                    case 2:
                        typeStatus = TypeStatus.Onion;
                        break;
                }
            }
            else
            {
                SetSprite();
            }
        }

        void SetDifficulty()
        {
            switch (gameMode)
            {
                case GameMode.Easy: difficultyLevel = 0.5f;
                    break;
                case GameMode.Medium:  difficultyLevel = 1.5f;
                    break;
                case GameMode.Hard:  difficultyLevel = 3;
                    break;
            }

        }

        void CheckCount()
        {
            pointsText.text = hitCount.ToString();
        }

        /// <summary>
        /// Only Init is handled here. Other code moves the round between the remaining states:
        /// EnableMole sets QuestionDisplayed, OnClickMole sets AnswerQuestion, DisplayNextQuestion
        /// returns to Init and the game-over methods set GameOver.
        /// </summary>
        void Update()
        {
            switch(status)
            {
                case Status.Init:
                    // While the game is paused the next question is held back and retried each
                    // frame.
                    if (gameStatus != GameStatus.Pause)
                    {
                        status = Status.DisplayQuestion;
                        questionText.text = "How much is";
                        // Puts the panel back above its target so that MoveQuestion can slide it
                        // down again.
                        QuestionObj.position = new Vector3(QuestionObj.position.x, questPosObj.position.y + 500, QuestionObj.position.z);
                        questionCount++;
                        DecideQuestion();
                    }
                    break;
                case Status.DisplayQuestion:
                    break;
                case Status.QuestionDisplayed:
                    break;
                case Status.AnswerQuestion:
                    break;
                case Status.GameOver:   
                    break;
            }
        }

        public void OnClickPause()
        {
            // Default and Resume both count as running, so each click toggles between paused and
            // running.
            if (gameStatus == GameStatus.Default || gameStatus == GameStatus.Resume)
            {
                PauseGame();
            }
            else
            {
                ResumeGame();
            }
        }

        /// <summary>
        /// Cancelling the mole tweens freezes the moles where they are. The pending coroutines are
        /// not stopped; EnableMole and ResetOptionsAfterAnswer check gameStatus themselves.
        /// </summary>
        void PauseGame()
        {
            gameStatus = GameStatus.Pause;
            for (int i = 0; i < molesList.Count; i++)
            {
                molesList[i].StopTween();
            }
        }

        /// <summary>
        /// Restarts whichever step the pause cut short, chosen by the current status.
        /// </summary>
        void ResumeGame()
        {
            gameStatus = GameStatus.Resume;
            if (status == Status.DisplayQuestion)
            {
                // DisplayQuestion means EnableMole ran during the pause and launched nothing, so
                // it is called again.
                EnableMole();
            }
            else if (status == Status.QuestionDisplayed)
            {
                for (int i = 0; i < molesList.Count; i++)
                {
                    molesList[i].StopTween();
                    // A mole caught sinking is sent back up and any other mole is sent down, which
                    // restarts its loop.
                    if (molesList[i].shuffleStatus == MoleController.ShuffleStatus.InProgress)
                    {
                        molesList[i].StartPoppingOut();
                    }
                    else
                    {
                        molesList[i].StartPoppingIn();
                    }
                }
            }
            else if (status == Status.AnswerQuestion)
            {
                // ResetOptionsAfterAnswer does nothing if it wakes during a pause, so it is
                // started again here.
                StartCoroutine(ResetOptionsAfterAnswer());
            }
        }

        void EnableMole()
        {
            // Delays add up from 0.2, with each mole adding 0.2–0.5 s, for example 0.5, 0.9, 1.2.
            // The running total is stored in mole.time and becomes the delay of that mole's rise
            // and sink tweens.
            float val = 0.2f;
            moleListAnsOn.Clear();
            moleListAnsOff.Clear();
            // When paused, no mole is launched and status stays DisplayQuestion, which ResumeGame
            // uses to call this method again.
            if (gameStatus != GameStatus.Pause)
            {
                for (int i = 0; i < molesList.Count; i++)
                {
                    // Reads answersList[i] for every mole, so answersList needs at least as many
                    // entries as molesList.
                    molesList[i].numberText.text = answersList[i].ToString();
                    molesList[i].option = answersList[i];
                    molesList[i].Init();
                    molesList[i].Id = i;
                    float time = UnityEngine.Random.Range(0.2f, 0.5f);
                    val = val + time;                    
                    MoveTween(molesList[i], val);
                    molesList[i].time = val;                   
                }
                status =Status.QuestionDisplayed;
            }
        }

        void DecideQuestion()
        {
            int val = 1;
            // Integer Random.Range excludes the top value. Questions 1–4 therefore draw 1 or 2
            // (add or subtract), and later questions draw 1–4, which adds multiply and divide.
            if (questionCount < easyQuestLimit)
            {
                val = UnityEngine.Random.Range(1, 3);
            }
            else
            {
                val = UnityEngine.Random.Range(1, 5);
            }
            float leftOperand = 0;
            float rightOperand = 0;
            answerValue = 0;
            string question;
            switch (val)
            {
                case 1:
                    leftOperand = GetAdditionNmuber1();
                    rightOperand = GetAdditionNumber2();
                    question = uiTextQuestion.text + " " + leftOperand + " + " + rightOperand + " ? ";
                    answerValue = leftOperand + rightOperand;
                    ArrangeQuestion(leftOperand, rightOperand, question);
                    break;
                case 2:
                    leftOperand = GetSubtractionNmuber1();
                    rightOperand = GetSubtractionNumber2();
                    question = uiTextQuestion.text + " " + leftOperand + " - " + rightOperand + " ? ";
                    answerValue = leftOperand - rightOperand;
                    ArrangeQuestion(leftOperand, rightOperand, question);
                    break;
                case 3:
                    leftOperand = GetMultiplicationNmuber1();
                    rightOperand = GetMultiplicationNumber2();
                    question = uiTextQuestion.text + " " + leftOperand + " * " + rightOperand + " ? ";
                    answerValue = leftOperand * rightOperand;
                    ArrangeQuestion(leftOperand, rightOperand, question);

                    break;
                case 4:
                    leftOperand = GetDivisionNmuber1();
                    rightOperand = GetDivisionNmuber2();
                    // Can be fractional; ValidateDivision raises leftOperand until the quotient is
                    // whole before the question is shown.
                    answerValue = leftOperand / rightOperand;
                    // ArrangeQuestion runs from inside the coroutine, so the question text and
                    // options arrive one or more frames later than for the other operations.
                    StartCoroutine(ValidateDivision(leftOperand, rightOperand));
                    break;
                default:
                    leftOperand = GetAdditionNmuber1();
                    rightOperand = GetAdditionNumber2();
                    question = uiTextQuestion.text + " " + leftOperand + " + " + rightOperand + " ? ";
                    answerValue = leftOperand + rightOperand;
                    ArrangeQuestion(leftOperand, rightOperand, question);
                    break;
            }
        }

        /// <summary>
        /// Adds 1 to the dividend once per frame until IsNearlyInteger accepts the quotient. With
        /// divisors of 15 or less this reaches the next multiple within divisor − 1 steps; for
        /// example, 53 / 7 goes to 54, 55 and 56, and asks 56 / 7 = 8.
        /// </summary>
        IEnumerator ValidateDivision(float leftOperand, float rightOperand)
        {
            while (!IsNearlyInteger(answerValue))
            {
                yield return 0;
                leftOperand = leftOperand + 1;
                answerValue = leftOperand / rightOperand;
            }
            string question = "How much is " + leftOperand + " / " + rightOperand + " ? ";
            ArrangeQuestion(leftOperand, rightOperand, question);
        }

        /// <summary>
        /// True when rounding to two decimals gives the same value as rounding to a whole number.
        /// For example, 8.0 passes, while 12.5 fails because it gives 12.5 against 12.
        /// </summary>
        public bool IsNearlyInteger(float number)
        {
            return (Math.Round(number, 2) == (Math.Round(number)));
        }

        void ArrangeQuestion(float leftOperand, float rightOperand, string question)
        {
            float ansVal = answerValue;
            questionText.text = question;
            answersList.Clear();
            for (int i = 0; i < 5; i++)
            {
                ansVal = answerValue;
                // Range(1, 25) gives 1–24, so every distractor is larger than the correct answer;
                // an answer of 8 gives options between 9 and 32. Two distractors can draw the same
                // offset and show the same number.
                int randAns = UnityEngine.Random.Range(1, 25);
                ansVal = ansVal + randAns;

                answersList.Add(ansVal);
            }

            answerStatus = AnswerStatus.NotAnswered;
            // The correct answer goes in last, at index 5, before the shuffle.
            answersList.Add(answerValue);
            RandomAnswers();
            StartCoroutine(ShowOptions());
            // Writes the correct value into answerText.
            answerText.text = answerValue.ToString();
        }

        IEnumerator CheckforRepeatedAns(int val)
        {
            while (answersList.Contains(val))
            {
                yield return 0;
                val = val + 1;
                answersList.Add(val);
            }
        }

        /// <summary>
        /// Waits 0.5 s, slides the question down, and 0.8 s later launches the moles. OnClickMole's
        /// StopAllCoroutines cancels any of these steps still pending.
        /// </summary>
        IEnumerator ShowOptions()
        {
            yield return new WaitForSeconds(0.5f);
            MoveQuestion();
            StartCoroutine(EnableOptions(0.8f));
        }

        IEnumerator EnableOptions(float time)
        {
            yield return new WaitForSeconds(time);
            EnableMole();
        }

        /// <summary>
        /// Ranges step up with questionCount: question 1 uses 2–9, questions 2–4 use 11–24, and
        /// from question 5 the range is 50–149, scaled by difficulty.
        /// </summary>
        int GetAdditionNmuber1()
        {
            int defaultNumb = 10;
            if (questionCount < 2)
            {
                defaultNumb = UnityEngine.Random.Range(2, 10);
            }
            else if (questionCount >= 2 && questionCount < 5)
            {
                defaultNumb = UnityEngine.Random.Range(11, 25);
            }
            else
            {
                defaultNumb = UnityEngine.Random.Range(50, 150);
                defaultNumb = (int)(defaultNumb  + (defaultNumb * difficultyLevel / 4));
            } 
            return defaultNumb;
        }

        /// <summary>
        /// Same bands as the first addend, except that the late band is 50–99.
        /// </summary>
        int GetAdditionNumber2()
        {
            int defaultNumb = 10;
            if (questionCount < 2)
            {
                defaultNumb = UnityEngine.Random.Range(2, 10);
            }
            else if (questionCount >= 2 && questionCount < 5)
            {
                defaultNumb = UnityEngine.Random.Range(11, 25);
            }
            else
            {
                defaultNumb = UnityEngine.Random.Range(50, 100);
                defaultNumb = (int)(defaultNumb + (defaultNumb * difficultyLevel / 4));
            }
            return defaultNumb;
        }

        /// <summary>
        /// In each band the first operand's range lies above the second's: 5–10 against 1–4, 30–49
        /// against 10–19, and 150–299 against 50–119. Both late operands get the same scaling, so
        /// differences stay positive.
        /// </summary>
        int GetSubtractionNmuber1()
        {
            int defaultNumb = 10;
            if (questionCount < 2)
            {
                defaultNumb = UnityEngine.Random.Range(5, 11);
            }
            else if (questionCount >= 2 && questionCount < 5)
            {
                defaultNumb = UnityEngine.Random.Range(30, 50);
            }
            else
            {
                defaultNumb = UnityEngine.Random.Range(150, 300);
                defaultNumb = (int)(defaultNumb + (defaultNumb * difficultyLevel / 4));
            }
            return defaultNumb;
        }

        int GetSubtractionNumber2()
        {
            int defaultNumb = 10;
            if (questionCount < 2)
            {
                defaultNumb = UnityEngine.Random.Range(1, 5);
            }
            else if (questionCount >= 2 && questionCount < 5)
            {
                defaultNumb = UnityEngine.Random.Range(10, 20);
            }
            else
            {
                defaultNumb = UnityEngine.Random.Range(50, 120);
                defaultNumb = (int)(defaultNumb + (defaultNumb * difficultyLevel / 4));
            }
            return defaultNumb;
        }

        /// <summary>
        /// Multiplication is only drawn from question 5 on, so its operands are always scaled; on
        /// Hard, 20 becomes 35.
        /// </summary>
        int GetMultiplicationNmuber1()
        {
            int defaultNumb = UnityEngine.Random.Range(10, 30);
            defaultNumb = (int)(defaultNumb + (defaultNumb * difficultyLevel / 4));
            return defaultNumb;
        }

        int GetMultiplicationNumber2()
        {
            int defaultNumb = UnityEngine.Random.Range(5, 21);
            defaultNumb = (int)(defaultNumb + (defaultNumb * difficultyLevel / 4));
            return defaultNumb;
        }      

        /// <summary>
        /// Division operands are not scaled; ValidateDivision may later raise the dividend.
        /// </summary>
        int GetDivisionNmuber1()
        {
            int defaultNumb = UnityEngine.Random.Range(50, 120);
            return defaultNumb;
        }

        int GetDivisionNmuber2()
        {
            int defaultNumb = UnityEngine.Random.Range(5, 16);
            return defaultNumb;
        }  

        /// <summary>
        /// Swaps entry i with the entry at GetIndex(Range(i, 12)); for i = 3 the draw is 3–11,
        /// which maps to index 1–5. It also records the moved value in that mole's option. The
        /// round needs exactly six moles: this loop can index molesList[5], and EnableMole reads
        /// answersList[i] for every mole.
        /// </summary>
        void RandomAnswers()
        {
            for (int i = 0; i < answersList.Count; i++)
            {
                float temp = answersList[i];
                int randomVal = UnityEngine.Random.Range(i, 12);
                randomVal = GetIndex(randomVal);
                answersList[i] = answersList[randomVal];
                answersList[randomVal] = temp;
                molesList[randomVal].option = temp;
            }
        }

        /// <summary>
        /// Maps 0–11 to 0–5 in pairs, the same as halving; any other value is returned unchanged.
        /// </summary>
        int GetIndex(int randomVal)
        {
            if (randomVal == 0 || randomVal == 1)
            {
                return 0;
            }
            else if (randomVal == 2 || randomVal == 3)
            {
                return 1;
            }
            else if (randomVal == 4 || randomVal == 5)
            {
                return 2;
            }
            else if (randomVal == 6 || randomVal == 7)
            {
                return 3;
            }
            else if (randomVal == 8 || randomVal == 9)
            {
                return 4;
            }
            else if (randomVal == 10 || randomVal == 11)
            {
                return 5;
            }
            return randomVal;
        }

        /// <summary>
        /// Hides the marks and drops every mole 450 below its anchor, the same start position that
        /// Inited uses.
        /// </summary>
        void ResetOptions()
        {
            ResetTickMarks();
            for (int i = 0; i < molesList.Count; i++)
            {
                molesList[i].moleObj.transform.position = new Vector3(molesList[i].posObj.position.x, molesList[i].posObj.position.y - 450, molesList[i].posObj.position.z);
            }
        }

        void ResetTween()
        {
            for (int i = 0; i < molesList.Count; i++)
            {
                molesList[i].StopTween();
            }
        }

        void ResetTickMarks()
        {
            rightMarkObj.gameObject.SetActive(false);
            wrongMarkObj.gameObject.SetActive(false);
        }

        void MoveTween(MoleController obj, float time)
        {
            // Raises the mole to its anchor over 0.5 s, then hands it to the mole's own pop loop.
            LeanTween.move(obj.moleObj.gameObject, obj.posObj.transform.position, 0.5f).setEase(LeanTweenType.easeSpring).setOnComplete(obj.StartPoppingOut);
        }

        void ReMoveTween(MoleController obj)
        {
            LeanTween.moveY(obj.moleObj.gameObject, obj.posObj.transform.position.y - -450f, 0.3f).setEase(LeanTweenType.easeSpring);
        }

        void MoveQuestion()
        {
            LeanTween.moveY(QuestionObj.gameObject, questPosObj.transform.position.y, 0.4f).setEase(LeanTweenType.easeOutSine);
        }

        public void OnClickMole(MoleController obj)
        {
            // A tap counts only while options are live, the game is not paused and the tapped mole
            // is not sinking.
            if (status == GameController.Status.QuestionDisplayed && gameStatus != GameStatus.Pause && obj.shuffleStatus != MoleController.ShuffleStatus.InProgress)
            {
                CancelInvoke();
                answerStatus = AnswerStatus.Answred;
                // Stops any pending ShowOptions, EnableOptions or ValidateDivision coroutine
                // before the answer is judged.
                StopAllCoroutines();
                status = GameController.Status.AnswerQuestion;
                // The label the player saw is parsed and compared, not the mole's option field.
                AnswerValidate(obj.moleObj, float.Parse(obj.numberText.text));
                for (int i = 0; i < molesList.Count; i++)
                {
                    // Init cancels each mole's tweens, freezing the moles until ResetOptions moves
                    // them.
                    molesList[i].Init();
                }
            }
        }


        void AnswerValidate(Button obj, float choosenAns)
        {
            if (answerStatus == AnswerStatus.Answred)
            {
                // Exact float comparison of the tapped number against answerValue.
                if (choosenAns == answerValue)
                {
                    answerStatus = AnswerStatus.Right;
                    DisplayRightWrongMark(obj.gameObject.transform, true);
                }
                else
                {
                    answerStatus = AnswerStatus.Wrong;
                    DisplayRightWrongMark(obj.gameObject.transform, false);
                }
            }
        }

        /// <summary>
        /// If the game is paused when this wakes it does nothing; ResumeGame restarts it from
        /// AnswerQuestion.
        /// </summary>
        IEnumerator ResetOptionsAfterAnswer()
        {
            yield return new WaitForSeconds(1f);
            if (gameStatus != GameStatus.Pause)
            {
                ResetOptions();
                ShownestQuestion();
            }
        }

        void ShownestQuestion()
        {
            StartCoroutine(DisplayNextQuestion());
        }

        IEnumerator DisplayNextQuestion()
        {
            // Flicks the question 500 units up in 0.1 s, then after 0.4 s sets Init so that Update
            // builds the next question.
            LeanTween.moveY(QuestionObj.gameObject, questPosObj.transform.position.y + 500, 0.1f).setEase(LeanTweenType.linear);
            yield return new WaitForSeconds(0.4f);
            status = GameController.Status.Init;
        }

        /// <summary>
        /// A right answer adds 10 points and moves on; a wrong one ends the game once the mark has
        /// shown for a second.
        /// </summary>
        void DisplayRightWrongMark(Transform obj, bool isright)
        {
            if (isright)
            {
                ValidateAnswer(rightMarkObj.gameObject, obj);
                hitCount = hitCount + 10;
                pointsText.text = hitCount.ToString();
                StartCoroutine(ResetOptionsAfterAnswer());
            }
            else
            {
                ValidateAnswer(wrongMarkObj.gameObject, obj);
                StartCoroutine(DisplayGameOver());
            }           
        }

        void ValidateAnswer(GameObject rightwrongObj, Transform buttonObj)
        {
            // Places the mark over the tapped mole and scales it from zero to full size over 0.2
            // s.
            rightwrongObj.gameObject.SetActive(true);
            rightwrongObj.transform.localScale = Vector3.zero;
            rightwrongObj.transform.position = buttonObj.position;
            LeanTween.scale(rightwrongObj, new Vector3(1, 1, 1), 0.2f).setEase(LeanTweenType.easeOutSine);
        }

        /// <summary>
        /// Wrong-answer ending: stops the clock and shows the end popup with the score, and setting
        /// GameOver makes DisplayGameOverPopup skip its own popup.
        /// </summary>
        IEnumerator DisplayGameOver()
        {
            yield return new WaitForSeconds(1f);
            CancelInvoke();
            status = GameController.Status.GameOver;
            clock.StopTimer();
            session.ShowMiniGameOverPopup(endPopup, hitCount, 0, false);
        }

        public void DisplayGameOverPopup()
        {
            // Timer ending: the status check stops the popup from appearing twice if the
            // wrong-answer path got there first.
            if(status != GameController.Status.GameOver)
            {
                CancelInvoke();
                // Halts a round in progress: pending coroutines stop and ResetTween cancels the
                // mole tweens.
                StopAllCoroutines();
                status = GameController.Status.GameOver;
                ResetTween();
                session.ShowMiniGameOverPopup(endPopup, hitCount, 0, false);
            }
        }

        /// <summary>
        /// Round phases read by Update, ResumeGame and OnClickMole.
        /// </summary>
        public enum Status
        {
            Default = 0,
            Init = 1,
            DisplayQuestion = 2,
            QuestionDisplayed = 3,
            AnswerQuestion = 4,
            GameOver = 5
        }

        /// <summary>
        /// Crop sprite shared by all moles; each value matches SetSprite's draw.
        /// </summary>
        public enum TypeStatus 
        {
            Apple = 0,
            Capsicum = 1,
            Onion = 2
        }

        public enum AnswerStatus
        {
            NotAnswered = 0,
            Answred = 1,
            Right = 2,
            Wrong = 3
        }

        /// <summary>
        /// OnClickPause treats Resume the same as Default.
        /// </summary>
        public enum GameStatus
        {
            Default = 0,
            Pause = 1,
            Resume = 2
        }

    }
}
