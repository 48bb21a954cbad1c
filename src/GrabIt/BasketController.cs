/*
 * Lets the player cycle a basket between apple, onion and capsicum by tapping, and plays colour
 * and score feedback when items are collected. Its sprites and easing curve come from the
 * singleton returned by GameController.GetInstance, and ShowScoreText passes each score change to
 * it. Taps only work while that controller reports Playing, and the switch happens 0.1 s later
 * through Invoke.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GrabIt
{
    public class BasketController : MonoBehaviour
    {
        public enum BasketType
        {
            AppleBasket = 0,
            OnionBasket = 1,
            CapsicumBasket = 2
        }
        
        public BasketType basketType;
        public Image associatedBasketImageComponent;
        public Image associatedItemComponent;
        public Text updatedScoreText;
        
        [SerializeField] private RectTransform mask;

        [SerializeField] private Image glowImage;

        private void Awake()
        {
            InitializeBasket();
        }

        public void OnTapped()
        {
            if (GameController.GetInstance().gameState == GameController.GameState.Playing)
            {
                Invoke("ChangeBasket", 0.1f);
            }
        }

        private void ChangeBasket()
        {
            // Steps through the enum in order and wraps 2 back to 0: Apple, then Onion, then
            // Capsicum, then Apple.
            basketType = (BasketType) (((int) (basketType + 1)) % 3);

            // Each animated object has its running tweens cancelled and its scale reset first, so
            // quick repeated taps do not stack animations.
            LeanTween.cancel(associatedBasketImageComponent.gameObject);
            associatedBasketImageComponent.transform.localScale = Vector3.one;
            // The glow scales between 1 and 5 along the shared curve, stretched 1.3 times wider,
            // and loops three times.
            LeanTween.value(glowImage.gameObject, 1, 5, 0.25f)
                .setEase(GameController.GetInstance().basketAnimationCurve)
                .setLoopCount(3)
                .setOnUpdate(delegate(float val)
                {
                    glowImage.transform.localScale = new Vector3(1.3f, 1, 1) * val;
                });
            
            LeanTween.cancel(associatedBasketImageComponent.gameObject);
            associatedBasketImageComponent.transform.localScale = Vector3.one;
            LeanTween.scaleX(associatedBasketImageComponent.gameObject, 1.25f, 0.25f)
                .setEase(GameController.GetInstance().basketAnimationCurve)
                .setLoopCount(3);

            LeanTween.cancel(associatedItemComponent.gameObject);
            associatedItemComponent.transform.localScale = Vector3.one;
            LeanTween.scale(associatedItemComponent.gameObject, 1.3f * Vector3.one, 0.5f)
                .setEase(GameController.GetInstance().basketAnimationCurve);

            // Refreshes both sprites for the new type.
            InitializeBasket();
        }

        public void ShowFeedbackForWrongCollection()
        {
            associatedItemComponent.color = Color.white;
            
            // Over one second the basket tint moves from white toward red along the shared curve;
            // the item image is reset to white first.
            LeanTween.value(gameObject, 0, 1, 1)
                .setOnUpdate(delegate(float val)
                {
                    var color = Color.Lerp(Color.white, Color.red,
                        GameController.GetInstance().basketAnimationCurve.Evaluate(val));
                    associatedBasketImageComponent.color = color;
                });
        }
        
        public void ShowFeedbackForRightCollection()
        {
            associatedItemComponent.color = Color.white;
            
            // Same as the wrong-collection feedback, but the tint moves toward green.
            LeanTween.value(gameObject, 0, 1, 1)
                .setOnUpdate(delegate(float val)
                {
                    var color = Color.Lerp(Color.white, Color.green,
                        GameController.GetInstance().basketAnimationCurve.Evaluate(val));
                    associatedBasketImageComponent.color = color;
                });
        }

        private void InitializeBasket()
        {
            associatedBasketImageComponent.sprite = GameController.GetInstance().GetBasketSprite(basketType);
            associatedItemComponent.sprite = GameController.GetInstance().GetSprite(basketType);
        }

        public void ShowScoreText(int addedScore)
        {
            // Positive amounts show in green with a plus sign; zero and negative amounts show in
            // red.
            if (addedScore > 0)
            {
                updatedScoreText.color = Color.green;
                updatedScoreText.text = "+" + addedScore.ToString();
            }
            else
            {
                updatedScoreText.color = Color.red;
                updatedScoreText.text = addedScore.ToString();
            }
                
            LeanTween.cancel(updatedScoreText.gameObject);
            LeanTween.value(updatedScoreText.gameObject, 0, 1, 2)
                .setOnUpdate(delegate(float val)
                {
                    // Over two seconds the text arcs from 5 left to 10 right and 250 up while
                    // fading to transparent. It is shown when the tween starts and hidden when it
                    // ends.
                    updatedScoreText.transform.localPosition = Vector3.Slerp(Vector3.left * 5, (Vector3.right * 10 + Vector3.up * 250), val);
                    var color = updatedScoreText.color;
                    color.a = 1 - val;
                    updatedScoreText.color = color;
                }).setOnComplete(delegate { updatedScoreText.gameObject.SetActive(false); })
                    .setOnStart(delegate { updatedScoreText.gameObject.SetActive(true); });
            
            // The score changes immediately, not when the animation finishes.
            GameController.GetInstance().UpdateScore(addedScore);
        }
    }
}
