/*
 * Sends game events to Firebase Analytics through one lazily created shared instance, with each
 * method logging a single named event and its string parameters.
 */
using Firebase.Analytics;

public class FireBaseAnalyticController{

	private static FireBaseAnalyticController instance;

	public FireBaseAnalyticController()
	{
		
	}

    public static FireBaseAnalyticController GetInstance()
    {
		// The instance is created on the first call and then returned on every later call.
		if(instance == null)
		{
			instance = new FireBaseAnalyticController();
		}

		return instance;
    }

	public void OnLogin(string loginType)
	{
		// Uses Firebase's predefined login event name instead of a custom string.
		FirebaseAnalytics.LogEvent(
			FirebaseAnalytics.EventLogin, 
			new Parameter("Login_Type", loginType) 
		);
	}
	
	public void OnEditName(string name)
	{
		// This name-and-value overload logs exactly one string parameter.
		FirebaseAnalytics.LogEvent("Name_Edited",
			"Name",name   
		);
	}
	
	public void OnCoinNGemPurchase(string type,string amount)
	{
		FirebaseAnalytics.LogEvent("Purchased_Currency",
			new Parameter("Type",type),   
			new Parameter("Amount",amount)   
		);
	}

	public void OnLevelUp(string level)
	{
		FirebaseAnalytics.LogEvent("Level",
			"Level",level   
		);
	}

	public void OnOrderShipped(string type)
	{
		FirebaseAnalytics.LogEvent("Shipped_Orders",
			"OrderType",type   
		);
	}
	
	public void OnRealFarmingVisited()
	{
		// This event is logged with no parameters.
		FirebaseAnalytics.LogEvent("Real_farming_visits");
	}
}
