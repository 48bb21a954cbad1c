// Stand-in for Unity IAP's IAPButton: buys its productId through the test store when its Button is clicked; the store answers every purchase unpaid unless a test approved it.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.Purchasing
{
    public class IAPButton : MonoBehaviour
    {
        [Serializable]
        public class OnPurchaseCompletedEvent : UnityEvent<Product> { }

        [Serializable]
        public class OnPurchaseFailedEvent : UnityEvent<Product, PurchaseFailureReason> { }

        public string productId;

        public OnPurchaseCompletedEvent onPurchaseComplete = new OnPurchaseCompletedEvent();

        public OnPurchaseFailedEvent onPurchaseFailed = new OnPurchaseFailedEvent();

        void Start()
        {
            Button button = GetComponent<Button>();
            if (button != null)
                button.onClick.AddListener(PurchaseProduct);
        }

        public void PurchaseProduct()
        {
            IAPButtonStoreManager.Instance.InitiatePurchase(this);
        }

        // The test store holds no localized titles, descriptions or prices, so the button's texts stay as they are.
        public void UpdateText()
        {
        }

        // The store the buttons buy from. Not a real store: nothing is ever charged, so every purchase
        // answers failed (unpaid), except the ones a test approved with ApproveNextPurchaseForTest.
        public class IAPButtonStoreManager
        {
            static IAPButtonStoreManager s_instance;

            readonly List<string> m_approvedForTest = new List<string>();

            public static IAPButtonStoreManager Instance
            {
                get
                {
                    if (s_instance == null)
                        s_instance = new IAPButtonStoreManager();
                    return s_instance;
                }
            }

            // Test hook (not a Unity API): the next purchase of productId answers paid.
            public static void ApproveNextPurchaseForTest(string productId)
            {
                Instance.m_approvedForTest.Add(productId);
            }

            public void InitiatePurchase(IAPButton button)
            {
                Product product = new Product(button.productId);
                bool paid = m_approvedForTest.Remove(button.productId);
                Debug.Log("[IAP] purchase of " + button.productId + (paid ? " paid" : " failed: not paid"));
                // The store answers on a later frame, as a real store does.
                VendorRunner.AfterFrames(1, () =>
                {
                    if (paid)
                        button.onPurchaseComplete.Invoke(product);
                    else
                        button.onPurchaseFailed.Invoke(product, PurchaseFailureReason.PaymentDeclined);
                });
            }

            public override string ToString()
            {
                return "IAPButtonStoreManager (test store: purchases answer unpaid)";
            }
        }
    }
}
