// Stand-in for Unity IAP's PurchaseFailureReason: why a purchase answered failed.
namespace UnityEngine.Purchasing
{
    public enum PurchaseFailureReason
    {
        PaymentDeclined
    }
}
