
/// <summary>
/// Event types and ids shared by the UI, raised through QEventManager. The types must not clash
/// with the other event types.
/// </summary>
public static class CommonEventEnum
{
    public enum eEventType
    {
        EVENT_UI_EVENT = 50,
    }

    public enum eEventID
    {
        UI_OnSapphirePurchaseCompleted = 1,
        UI_OnCoinsPurchaseCompleted = 2,
    }
}
