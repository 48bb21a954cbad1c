/*
 * Animates one mole in an endless loop of rising and sinking, and changes its number each time it
 * rises. Each rise takes a random number from the controller's shared list of hidden values, if
 * there is one, and each sink puts the mole's number back on that list, so numbers move between
 * moles. ShuffleStatus marks the mole as sinking so that GameController ignores taps on it.
 * StopTween and Init freeze the loop by cancelling the two stored tween ids.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Farming.Maths
{
    public class MoleController : MonoBehaviour
    {
        public enum ShuffleStatus
        {
            NotInProgress = 0,
            InProgress = 1
        }

        public Button moleObj;
        public Transform posObj;
        public Text numberText;
        public float option;
        /// <summary>
        /// Delay before each rise and sink, set by EnableMole.
        /// </summary>
        public float time;
        private int tweenId1, tweenId2;
        public int Id;
        public GameController gameController;
        public Transform moleParenTobj;
        public Sprite appleSprite;
        public Sprite capsicumSprite;
        public Sprite onionSprite;
        public ShuffleStatus shuffleStatus;
        /// <summary>
        /// Reads gameController.typeStatus, so the controller must pick the crop first.
        /// </summary>
        public void SetSprite()
        {
            switch(gameController.typeStatus)
            {
                case GameController.TypeStatus.Apple:
                    moleObj.image.sprite = appleSprite;
                    break;
                case GameController.TypeStatus.Capsicum:
                    moleObj.image.sprite = capsicumSprite;
                    break;
                case GameController.TypeStatus.Onion:
                    moleObj.image.sprite = onionSprite;
                    break;
            }
        }

        /// <summary>
        /// With no hidden numbers the mole keeps its own option; otherwise it takes a random hidden
        /// number and relabels itself. Either way it marks the number as shown, rises after time
        /// and sinks when the rise completes.
        /// </summary>
        public void StartPoppingOut()
        {   
            if (gameController.moleListAnsOff.Count < 1)
            {
                if (!gameController.moleListAnsOn.Contains(option))
                {
                    gameController.moleListAnsOn.Add(option);
                }
                if (gameController.moleListAnsOff.Contains(option))
                {
                    gameController.moleListAnsOff.Remove(option);
                }

            }
            else
            {
                int offVal = UnityEngine.Random.Range(0, gameController.moleListAnsOff.Count);
                option = gameController.moleListAnsOff[offVal];
                numberText.text = option.ToString();

                if (!gameController.moleListAnsOn.Contains(option))
                {
                    gameController.moleListAnsOn.Add(option);
                }
                if (gameController.moleListAnsOff.Contains(option))
                {
                    gameController.moleListAnsOff.Remove(option);
                }
            }

            tweenId1 = LeanTween.move(moleObj.gameObject, posObj.transform.position, 0.5f).setEase(LeanTweenType.easeSpring).setOnComplete(StartPoppingIn).setDelay(time).setOnStart(StopShuffleProcess).id;
        }

        public void StartPoppingIn()
        {            
            if (!gameController.moleListAnsOff.Contains(option))
            {
                gameController.moleListAnsOff.Add(option);
            }
            if (gameController.moleListAnsOn.Contains(option))
            {
                gameController.moleListAnsOn.Remove(option);
            }
            // Sinks 350 below the anchor and sets InProgress when the tween actually starts;
            // finishing the sink starts the next rise.
            tweenId2 = LeanTween.moveY(moleObj.gameObject, posObj.transform.position.y - 350f, 0.4f).setEase(LeanTweenType.easeSpring).setOnComplete(StartPoppingOut).setDelay(time).setOnStart(ShuffleProcess).id;
        }

        void ShuffleProcess()
        {
            shuffleStatus = ShuffleStatus.InProgress;
        }

        void StopShuffleProcess()
        {
            shuffleStatus = ShuffleStatus.NotInProgress;
        }

        public void StopTween()
        {
            LeanTween.cancel(tweenId1);
            LeanTween.cancel(tweenId2);
        }

        /// <summary>
        /// Stops the loop and clears the sinking flag so the mole can be tapped.
        /// </summary>
        public void Init()
        {
            StopTween();
            shuffleStatus = ShuffleStatus.NotInProgress;
        }
    }
}
