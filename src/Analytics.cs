/*
 * Sets up the SwrveComponent and AppsFlyer SDKs once and forwards game events to them. Init must
 * run first, because the event methods dereference swrveComponent, which InitSwrve looks up in the
 * scene. Every sender returns early while isEditor is true. Static counters for lobby visits,
 * spins and spun machine types last for the whole process, so some events fire only on a given
 * visit or spin count.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using System.Security.Cryptography;
using System.Xml.Serialization;
using UnityEngine;

public static class Analytics
{
	private const int STAGING_APP_ID = 0;									// placeholder
	private const int RELEASE_APP_ID = 0;									// placeholder
	private const string STAGING_API_KEY = "YOUR_SWRVE_STAGING_API_KEY";
	private const string RELEASE_API_KEY = "YOUR_SWRVE_RELEASE_API_KEY";
	private const string APPSFLYER_DEV_KEY = "YOUR_APPSFLYER_DEV_KEY";

	private static SwrveComponent swrveComponent;
	private static bool initialised = false;

	/// <summary>
	/// Machine types whose first spin has been reported; ClearSpinnedMachines empties it so
	/// first_spin can fire again.
	/// </summary>
	private static List<int> spinnedMachines = new List<int>();

	private static bool isEditor = false;

	public static void Init()
	{
		if(! initialised)
		{
			// The flag is set before SDK setup, so a second Init does nothing even if the first
			// setup logged an error.
			initialised = true;
			InitSwrve();
			InitAppsFlyer();
		}
	}

	public static void InitSwrve()
	{
		// App ID and API key of the Swrve app
		
		swrveComponent = (SwrveComponent)GameObject.FindObjectOfType(typeof(SwrveComponent));

		// GlobalConfig.staging picks both the app ID and the key, so the two always match.
		int appId = (GlobalConfig.staging) ? STAGING_APP_ID : RELEASE_APP_ID;
		string appKey = (GlobalConfig.staging) ? STAGING_API_KEY : RELEASE_API_KEY;

		// With no SwrveComponent in the scene, only an error is logged and swrveComponent stays
		// null.
		if(swrveComponent == null)
		{
			Debug.LogError("HUGE ERROR: SwrveComponent not found in scene");
		}
		else
		{
			// Register our listener
			SwrveComponent.Instance.SDK.GlobalCustomButtonListener = new SwrveCustomButtonListener();
			SwrveComponent.Instance.SDK.GlobalMessageListener = new SwrveCustomMessageListener();
			
			swrveComponent.Config.AppVersion = GlobalConfig.GetVersion();			// Current app version
			swrveComponent.Init(appId, appKey);
		}
	}

	public static void InitAppsFlyer()
	{
		AppsFlyer.setAppsFlyerKey(APPSFLYER_DEV_KEY);
		AppsFlyer.setCurrencyCode("USD");
		AppsFlyer.setAppID (GlobalConfig.androidPackage); 				// App Package Name
		if(GlobalConfig.staging)
		{
			AppsFlyer.setIsDebug(true);
		}
		
		// Object and method names are passed as strings, so they must match the receiving object
		// and methods exactly.
		AppsFlyer.createValidateInAppListener("AppsFlyerTrackerCallbacks", "onInAppBillingSuccess","onInAppBillingFailure");
		AppsFlyer.loadConversionData("AppsFlyerTrackerCallbacks", "didReceiveConversionData", "didReceiveConversionDataWithError");
		
		AppsFlyer.trackAppLaunch ();
	}

	public static void SetUserId(string userId)
	{
		if(isEditor)
			return;
		
		//Set user ID
		swrveComponent.Config.UserId = userId;			// Swrve
		AppsFlyer.setCustomerUserID (userId);					// AppsFlyer
	}

	// Button tracking if using SwrveCustomButtonListener
	public static void SendButtonPress(string buttonName)
	{
		if(isEditor)
			return;
		
		swrveComponent.SDK.NamedEvent("button_pressed",
	      new Dictionary<string, string> { {"name", buttonName } });
	}

	public static IEnumerator DelayedLobbyReturnEvent(string eventName, float delay = 3.5f)
	{
		if(isEditor)
			yield break;

		// This is a coroutine, so it runs only when started with StartCoroutine, and by default it
		// waits 3.5 seconds.
		yield return new WaitForSeconds(delay);

		// The name lobby goes through TrackLobbyVisit so the visit counter advances; any other
		// name is sent as given.
		if(eventName.Equals("lobby"))
			TrackLobbyVisit();
		else
			SendGenericEvent(eventName);
	}

	public static void SendGenericEvent(string eventName)
	{
		if(isEditor)
			return;

		Debug.Log("Analytics: " + eventName);
		swrveComponent.SDK.NamedEvent(eventName, null);
	}

	private static int lobbyVisits = 0;

	public static void TrackLobbyVisit()
	{
		string trackName = "lobby.loaded";
		
		// Visit 0 sends lobby.first with no ad call. Visit 1 sends lobby.second and calls
		// BackToLobby, and visit 2 onward sends lobby.loaded and calls BackToLobby.
		if(lobbyVisits == 0)
		{
			trackName = "lobby.first";
		}
		else if(lobbyVisits == 1)
		{
			trackName = "lobby.second";
			AdManager.Instance.BackToLobby();
		}
		else
		{
			AdManager.Instance.BackToLobby();
		}
		
		SendGenericEvent(trackName);
		
		// The counter rises even in the editor, where SendGenericEvent sends nothing.
		lobbyVisits++;
	}

	// User completed a machine first time event
	public static void SendMachineUnlockedEvent(int machineType, int goldAmount)
	{
		if(isEditor)
			return;

		// The machine type is the key and the gold amount the value, so machine 3 with 500 gold
		// sends {"3":"500"}.
		swrveComponent.SDK.NamedEvent(
			"machine_unlocked",
			new Dictionary<string, string> {
				{ "" + machineType, "" + goldAmount }
			}
		);
	}

	private static int spins = 0;

	public static void SendFirstSpinMachineEvent(int machineType)
	{
		if(isEditor)
			return;
		
		// AddSpinnedMachine is true only the first time a type is seen, so first_spin is sent once
		// per type until ClearSpinnedMachines.
		if(AddSpinnedMachine(machineType))
		{
			swrveComponent.SDK.NamedEvent(
				"first_spin",
				new Dictionary<string, string> {
					{ "machineType", "" + machineType }
				}
			);
		}
		
		// quality events
		
		spins++;
		
		// spins counts spins across all machines, and the equality checks send each quality event
		// once, on the 10th and the 50th spin.
		if(spins == 10)
		{
			SendGenericEvent("slots.10spins");
		}
		if(spins == 50)
		{
			SendGenericEvent("slots.50spins");
		}
	}

	// User completed wheel with win event
	public static void SendWheelEvent(float winAmount)
	{
		if(isEditor)
			return;
		
		swrveComponent.SDK.NamedEvent(
			"wheel_spin",
			new Dictionary<string, string> { 
				{ "multipliedWinAmount", "" + winAmount } 
			}
		);
	}

	public static void SendIAPEvent(int amount, string productId, double price)
	{
		if(isEditor)
			return;
		
		// AwayFromZero rounds a price of 1.125 to 1.13, where the default midpoint rule would give
		// 1.12.
		swrveComponent.SDK.Iap(amount, productId, Math.Round(price, 2, MidpointRounding.AwayFromZero), "USD");
		
		Dictionary<string,string> eventParams = new Dictionary<string, string>();
		
		eventParams.Add("af_currency", "USD");
		// InvariantCulture keeps a dot as the decimal separator, so the revenue is "1.13" on every
		// device locale.
		eventParams.Add("af_revenue", Math.Round(price,2, MidpointRounding.AwayFromZero).ToString(System.Globalization.CultureInfo.InvariantCulture));
		eventParams.Add("af_quantity", amount.ToString()); 
		
		AppsFlyer.trackRichEvent("af_purchase", eventParams);
	}

	public static bool AddSpinnedMachine(int machineType)
	{
		if(isEditor)
			return false;
		
		if(!spinnedMachines.Contains(machineType))
		{
			spinnedMachines.Add(machineType);
			return true;
		}
		else
		{
			return false;
		}
	}

	public static void ClearSpinnedMachines()
	{
		spinnedMachines.Clear();
	}
}
