using System.Collections;
using System.Text;
using UnityEngine;

/// <summary>
/// The boot scene's start-up: starts analytics, the background timer and Facebook's app events, reads the init data (support
/// address, forced update) and moves on to the login scene once the expansion file is there.
/// </summary>
public class StartupController : MonoBehaviour
{
	// On Android the login scene waits until the expansion file is loaded or reported missing.
	private bool expansionPending;

	void Awake()
	{
		expansionPending = GooglePlayDownloader.RunningOnAndroid();
		ObbDownloader.onLoadSuccessful += ExpansionDone;
		ObbDownloader.onLoadFailed += ExpansionFailed;
		ObbDownloader.onError += ExpansionFailed;
	}

	void OnDestroy()
	{
		ObbDownloader.onLoadSuccessful -= ExpansionDone;
		ObbDownloader.onLoadFailed -= ExpansionFailed;
		ObbDownloader.onError -= ExpansionFailed;
	}

	void ExpansionDone()
	{
		expansionPending = false;
	}

	void ExpansionFailed(string error)
	{
		expansionPending = false;
	}

	void Start()
	{
		Analytics.Init();
		_ = IZSingleton<ApplicationBackgroundManager>.Instance; // times each stay in the background from now on
		IZSingleton<FacebookManager>.Instance.ActivateApp();
		IZSingleton<Connection>.Instance.GetInitData(GetInitDataSuccess, GetInitDataFailure);
	}

	void GetInitDataSuccess(WWW www)
	{
		InitItem initItem = new InitItem(new JSONObject(Encoding.UTF8.GetString(www.bytes)));
		Debug.Log("Loaded init data: " + initItem);
		IZSingleton<Connection>.Instance.supportMailAddresses = initItem.supportMailAddresses;
		if (initItem.forcedUpdate) {
			GlobalPopups.ShowForceUpdatePopup();
		} else {
			StartCoroutine(OpenLoginScene());
		}
	}

	IEnumerator OpenLoginScene()
	{
		while (expansionPending) {
			yield return null;
		}
		Application.LoadLevel(1);
	}

	void GetInitDataFailure(WWW www, int parsedError)
	{
		Debug.LogError("GetInitData - Failure error: " + www.error + " parsedError: " + parsedError);
		GlobalPopups.ShowGenericErrorPopup(StringUtils.ErrorTryAgainMessage, true);
	}
}
