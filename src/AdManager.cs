using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the ads that the user's ads details ask for: AD_CONFIG_TYPES holds the AdsBehaviours, and the
/// user's adsTimings name the network (AdType) for each AdsTimings moment. A finished rewarded video
/// collects the reward on the server.
/// </summary>
public class AdManager : IZSingleton<AdManager>
{
	public int[] AD_CONFIG_TYPES = new int[0];

	private List<int> shownOnceTimings = new List<int>();

	public void PreloadRewardedVideo()
	{
		AdNetwork.CacheRewardedVideo();
	}

	public void ShowRewardedVideo()
	{
		AdNetwork.ShowRewardedVideo(delegate(bool finished) {
			if (finished) {
				IZSingleton<UserManager>.Instance.currentUser.CollectRewardAndUpdateWallet();
			}
			PreloadRewardedVideo();
		});
	}

	public void BackToLobby()
	{
		if (HasBehaviour(AdsBehaviours.ONCE_RETURNLOBBY)) {
			ShowInterstitialOnce(AdsTimings.RETURN_TO_LOBBY);
		}
	}

	public void AfterBonusWheel()
	{
		if (HasBehaviour(AdsBehaviours.UNLIMITED_AFTERBONUSWHEEL)) {
			ShowInterstitial(AdsTimings.AFTER_BONUS_WHEEL);
		} else if (HasBehaviour(AdsBehaviours.ONCE_AFTERBONUSWHEEL)) {
			ShowInterstitialOnce(AdsTimings.AFTER_BONUS_WHEEL);
		}
	}

	private bool HasBehaviour(int behaviour)
	{
		return System.Array.IndexOf(AD_CONFIG_TYPES, behaviour) >= 0;
	}

	private void ShowInterstitialOnce(int timing)
	{
		if (!shownOnceTimings.Contains(timing) && ShowInterstitial(timing)) {
			shownOnceTimings.Add(timing);
		}
	}

	private bool ShowInterstitial(int timing)
	{
		foreach (AdsTiming adsTiming in IZSingleton<UserManager>.Instance.currentUser.adsTimings) {
			if (System.Array.IndexOf(adsTiming.Timings, timing) >= 0) {
				AdNetwork.ShowInterstitial(adsTiming.AdType);
				return true;
			}
		}
		return false;
	}
}
