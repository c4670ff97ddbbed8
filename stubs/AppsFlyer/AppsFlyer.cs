// Stand-in for the AppsFlyer SDK's static AppsFlyer class: records and prints each call, sends nothing.
using System;
using System.Collections.Generic;
using System.Linq;

public static class AppsFlyer
{
	public static readonly List<string> Calls = new List<string>();

	private static void Record(string call)
	{
		Calls.Add(call);
		Console.WriteLine("AppsFlyer: " + call);
	}

	public static void setAppsFlyerKey(string key)
	{
		Record("setAppsFlyerKey " + key);
	}

	public static void setCurrencyCode(string currencyCode)
	{
		Record("setCurrencyCode " + currencyCode);
	}

	public static void setAppID(string appId)
	{
		Record("setAppID " + appId);
	}

	public static void setIsDebug(bool isDebug)
	{
		Record("setIsDebug " + isDebug);
	}

	/// <summary>
	/// Neither this nor loadConversionData calls back the named object's methods, unlike the SDK,
	/// which sends its results to them.
	/// </summary>
	public static void createValidateInAppListener(string objectName, string successCallback, string failureCallback)
	{
		Record("createValidateInAppListener " + objectName + " " + successCallback + " " + failureCallback);
	}

	public static void loadConversionData(string objectName, string callback, string errorCallback)
	{
		Record("loadConversionData " + objectName + " " + callback + " " + errorCallback);
	}

	public static void trackAppLaunch()
	{
		Record("trackAppLaunch");
	}

	public static void setCustomerUserID(string userId)
	{
		Record("setCustomerUserID " + userId);
	}

	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
	{
		Record("trackRichEvent " + eventName + " " + string.Join(", ", eventValues.Select(p => p.Key + "=" + p.Value)));
	}
}
