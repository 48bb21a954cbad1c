using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GrabIt
{
    /// <summary>
    /// Drives one round of Grab It: apples, onions and capsicums fall towards a row of baskets, and
    /// the player taps a basket to change what it collects. An item that lands in a basket of its
    /// own kind scores; any other costs points. The round ends when the clock runs out.
    /// </summary>
    public class GameController : MonoBehaviour
    {
        public enum GameState
        {
            Idle = 0,
            Playing = 1,
            GameOver = 2
        }

        /// <summary>
        /// Round length in seconds, handed to clock.StartTimer through gameDuration.
        /// </summary>
        public const int GAME_DURATION = 60;
        public const int SCORE_FOR_RIGHT_COLLECTION = 10;
        public const int SCORE_FOR_WRONG_COLLECTION = -5;

        private static GameController instance = null;

        public GameState gameState = GameState.Idle;
        public AnimationCurve basketAnimationCurve;

        public GameObject startPopup;
        public GameObject endPopup;
        public Clock clock;
        public int gameDuration = GAME_DURATION;
        public Text scoreText;

        public List<BasketController> baskets = new List<BasketController>();
        /// <summary>
        /// Template of a falling item; each item is a copy under fallingItemParent.
        /// </summary>
        public Image fallingItem;
        public Transform fallingItemParent;
        /// <summary>
        /// Seconds between two items, the height above a basket at which an item appears, and its
        /// falling speed in units per second.
        /// </summary>
        public float spawnInterval = 1.5f;
        public float spawnHeight = 800f;
        public float fallSpeed = 300f;

        public Sprite appleSprite;
        public Sprite onionSprite;
        public Sprite capsicumSprite;
        public Sprite appleBasketSprite;
        public Sprite onionBasketSprite;
        public Sprite capsicumBasketSprite;

        private class FallingItem
        {
            public GameObject gameObject;
            public BasketController.BasketType type;
            public BasketController basket;
        }

        private List<FallingItem> fallingItems = new List<FallingItem>();
        private int score = 0;
        private float timeToNextItem = 0f;
        private FVMiniGameSession session;

        public static GameController GetInstance()
        {
            return instance;
        }

        private void Awake()
        {
            instance = this;
        }

        private void OnDestroy()
        {
            Clock.GameEnd -= OnGameEnd;
            if (instance == this)
            {
                instance = null;
            }
        }

        /// <summary>
        /// Only shows the start popup; play begins when the popup calls OnClickPlay.
        /// </summary>
        public void Init(UiMiniGamePopup.eMiniGameNames miniGame)
        {
            session = FVApplication.instance.m_additiveSession as FVMiniGameSession;
            session.ShowMiniGameStartPopup(startPopup, miniGame, OnClickPlay);
        }

        public void OnClickPlay()
        {
            StartGame();
        }

        public void OnClickExit()
        {
            FVApplication.instance.m_additiveSession.OnCompleted();
        }

        private void StartGame()
        {
            ClearFallingItems();
            score = 0;
            scoreText.text = "0";
            timeToNextItem = 0f;
            gameState = GameState.Playing;
            clock.StartTimer(gameDuration);
            // Removed first, so a replay does not add the handler twice.
            Clock.GameEnd -= OnGameEnd;
            Clock.GameEnd += OnGameEnd;
        }

        private void Update()
        {
            if (gameState != GameState.Playing)
            {
                return;
            }

            timeToNextItem -= Time.deltaTime;
            if (timeToNextItem <= 0f && baskets.Count > 0)
            {
                SpawnItem();
                timeToNextItem = spawnInterval;
            }

            // Iterates backwards, as landed items are removed from the list.
            for (int i = fallingItems.Count - 1; i >= 0; i--)
            {
                FallingItem item = fallingItems[i];
                Vector3 position = item.gameObject.transform.position;
                position.y -= fallSpeed * Time.deltaTime;
                item.gameObject.transform.position = position;

                if (position.y <= item.basket.transform.position.y)
                {
                    fallingItems.RemoveAt(i);
                    Collect(item);
                }
            }
        }

        /// <summary>
        /// An item of a random kind appears above a random basket.
        /// </summary>
        private void SpawnItem()
        {
            FallingItem item = new FallingItem();
            item.type = (BasketController.BasketType)Random.Range(0, 3);
            item.basket = baskets[Random.Range(0, baskets.Count)];

            Image image = Instantiate(fallingItem);
            image.transform.SetParent(fallingItemParent, false);
            image.sprite = GetSprite(item.type);
            image.gameObject.SetActive(true);
            image.transform.position = item.basket.transform.position + Vector3.up * spawnHeight;
            item.gameObject = image.gameObject;

            fallingItems.Add(item);
        }

        private void Collect(FallingItem item)
        {
            if (item.type == item.basket.basketType)
            {
                item.basket.ShowFeedbackForRightCollection();
                item.basket.ShowScoreText(SCORE_FOR_RIGHT_COLLECTION);
            }
            else
            {
                item.basket.ShowFeedbackForWrongCollection();
                item.basket.ShowScoreText(SCORE_FOR_WRONG_COLLECTION);
            }
            Destroy(item.gameObject);
        }

        private void ClearFallingItems()
        {
            for (int i = 0; i < fallingItems.Count; i++)
            {
                Destroy(fallingItems[i].gameObject);
            }
            fallingItems.Clear();
        }

        /// <summary>
        /// Adds to the round's score; called by the baskets for every item they take.
        /// </summary>
        public void UpdateScore(int addedScore)
        {
            score += addedScore;
            scoreText.text = score.ToString();
        }

        /// <summary>
        /// Clock timeout handler. The score goes to the server, and the end popup offers a replay.
        /// </summary>
        private void OnGameEnd()
        {
            if (gameState != GameState.Playing)
            {
                return;
            }

            Clock.GameEnd -= OnGameEnd;
            gameState = GameState.GameOver;
            ClearFallingItems();
            session.ShowMiniGameOverPopup(endPopup, score, 0, false, OnClickPlay);
        }

        public Sprite GetSprite(BasketController.BasketType type)
        {
            switch (type)
            {
                case BasketController.BasketType.OnionBasket:
                    return onionSprite;
                case BasketController.BasketType.CapsicumBasket:
                    return capsicumSprite;
                default:
                    return appleSprite;
            }
        }

        public Sprite GetBasketSprite(BasketController.BasketType type)
        {
            switch (type)
            {
                case BasketController.BasketType.OnionBasket:
                    return onionBasketSprite;
                case BasketController.BasketType.CapsicumBasket:
                    return capsicumBasketSprite;
                default:
                    return appleBasketSprite;
            }
        }
    }
}
