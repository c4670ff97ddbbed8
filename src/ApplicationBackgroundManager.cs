using UnityEngine;
using System;

[Prefab]
public class ApplicationBackgroundManager : IZSingleton<ApplicationBackgroundManager>
{
	/// <summary>
	/// False until the first pause, so the first resume only logs a start.
	/// </summary>
	bool validbackgroundEnterTime = false;
	DateTime backgroundEnterTime;

	public float forcedRebootTimeInMinutes = 5.0f;

	public override void Init()
	{

	}

	void OnApplicationPause(bool paused)
	{
		Debug.Log("OnApplicationPause:"+paused);
		if(paused == false)	// application pause is false on resume from background
		{
			if(validbackgroundEnterTime)
			{
				DateTime nowTime = DateTime.Now;
				TimeSpan time = nowTime - backgroundEnterTime;
				Debug.Log("time from bg enter: "+time);
				// compute the time that the app spent on background
				if(time.TotalMinutes > forcedRebootTimeInMinutes)
				{
					Debug.Log("going back to the first scene");
					IZSingleton<ProfileSettingsManager>.Instance.HideSettingsPopup();
					IZSingleton<PaywallManager>.Instance.HidePaywallPopup();
					// close any popup hopefully closing all... and go back to first scene
					IZSingleton<PopupManager>.Instance.popupQueue.Clear();	// ugly but necessary
					IZSingleton<PopupManager>.Instance.CloseCurrentPopup();	
					Application.LoadLevel(1);
				}
			}
			else
			{
				Debug.Log("Application started");
			}
		}
		else
		{
			backgroundEnterTime = DateTime.Now;
			validbackgroundEnterTime = true;
		}
	}
}
