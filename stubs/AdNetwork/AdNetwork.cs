// Stand-in for the ad networks' SDKs (AdsTypes: NativeX, PlayHaven, AppLovin, Chartboost): it records and
// prints what it is asked to show; a rewarded video finishes at once.
using System;
using System.Collections.Generic;

public static class AdNetwork
{
	public static List<string> Shown = new List<string>();
	public static bool RewardedVideoCached;

	public static void CacheRewardedVideo()
	{
		RewardedVideoCached = true;
		Console.WriteLine("[ads] rewarded video cached");
	}

	public static void ShowInterstitial(int adType)
	{
		Shown.Add("interstitial:" + adType);
		Console.WriteLine("[ads] interstitial shown, network " + adType);
	}

	public static void ShowRewardedVideo(Action<bool> finished)
	{
		Shown.Add("rewarded");
		Console.WriteLine("[ads] rewarded video shown" + (RewardedVideoCached ? "" : " (not cached)"));
		RewardedVideoCached = false;
		finished(true);
	}
}
