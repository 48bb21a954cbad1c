/*
 * Sets up Unity Ads, AdColony, AppLovin and Chartboost once in Start, then plays a rewarded ad
 * from the network picked by an index from 0 to 4, in the same order as the names shown for
 * advcnt. Completion callbacks set the public givereward flag for other code to poll. Nothing here
 * clears the flag, so whatever reads it must reset it.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;
using AdColony;
using ChartboostSDK;

public class admanager : MonoBehaviour {

	public bool givereward;

	void Start () {
		iniitializeadnetworks ();
	}



	void Update () {
		
	}

	void iniitializeadnetworks (){
		string appId = "YOUR_ADCOLONY_APP_ID";    
		string zoneid = "YOUR_ADCOLONY_ZONE_ID";    

		Advertisement.Initialize ("YOUR_UNITY_GAME_ID", true);

		AppOptions appOptions = new AppOptions();
		appOptions.AdOrientation = AdOrientationType.AdColonyOrientationLandscape;
		string[] zoneIds = { zoneid };
		Ads.Configure(appId,null,zoneIds);

		AppLovin.getDefaultPlugin ();
		AppLovin.SetSdkKey ("YOUR_APPLOVIN_SDK_KEY");
		AppLovin.InitializeSdk ();
		AppLovin.PreloadInterstitial (null);

		// Because the subscription happens here, Chartboost closes are only handled after Start
		// has run. The handler grants the reward on any close, without checking that the video was
		// watched to the end.
		Chartboost.didCloseRewardedVideo += didCloseRewardedVideo;


	}

	void showrewardedad (int adnumber){
		switch (adnumber) {
		case 0:
			
			ShowOptions unityopt = new ShowOptions ();
			unityopt.resultCallback += HandleShowResult;
			Advertisement.Show ("rewardedVideo", unityopt);
			Debug.Log ("view unity ads");
			break;
		case 1:
			Debug.Log ("view applovin ads");
			AppLovin.ShowRewardedInterstitial ();
			break;
		case 2:
			Debug.Log ("view vungle ads");
			break;
		case 3:
			Debug.Log ("view chartboost ads");
			Chartboost.showRewardedVideo (CBLocation.HomeScreen);
			break;
		case 4:
			Debug.Log ("view adcolony ads");
			AdOptions options = new AdOptions ();
			options.ShowPrePopup = true;
			options.ShowPostPopup = true;
			Ads.RequestInterstitialAd ("YOUR_ADCOLONY_ZONE_ID", options);
			break;
		}
	}

	void didCloseRewardedVideo(CBLocation location){
		Debug.Log ("chartboost ad completed");
		givereward = true;
	}


		void HandleShowResult(ShowResult result)
	 {
		 // Skipped or Failed results leave givereward unchanged, so only a fully watched Unity ad
		 // rewards the player.
		 if (result == UnityEngine.Advertisements.ShowResult.Finished) {

			
	Debug.Log ("unity ad completed");
			givereward = true;
		  }
	}

	void RegisterForAdsCallbacks() { 

	AdColony.Ads.OnRewardGranted += (zoneId, success, name, amount) => {
		Debug.Log ("AdColony ad completed");
		givereward = true;

	};

}

}
