/*
 * Shows a loading window and sizes a progress bar from ObbDownloader's static events. Handlers are
 * attached in OnEnable and removed in OnDisable, so only enabled instances react.
 */
using UnityEngine;

public class ObbProgressBar : MonoBehaviour {

	[SerializeField]
	private UIWidget loadingWindow;

	[SerializeField]
	private UIWidget progressBar;

	private float startSize;

	private void OnEnable()
	{
		// The width at enable time is treated as full; progress scales it, e.g. 400 at 0.25 gives
		// 100, with the int cast truncating.
		startSize = progressBar.width;

		ObbDownloader.onStartLoading += OnStartLoading;
		ObbDownloader.onChangeProgress += OnChangeProgress;
		ObbDownloader.onError += OnError;
		ObbDownloader.onLoadSuccessful += OnLoadSuccessful;
		ObbDownloader.onLoadFailed += OnLoadFailed;
	}

	private void OnDisable()
	{
		// Removing the handlers stops the static delegates from calling this instance after it is
		// disabled.
		ObbDownloader.onStartLoading -= OnStartLoading;
		ObbDownloader.onChangeProgress -= OnChangeProgress;
		ObbDownloader.onError -= OnError;
		ObbDownloader.onLoadSuccessful -= OnLoadSuccessful;
		ObbDownloader.onLoadFailed -= OnLoadFailed;
	}

	private void OnStartLoading()
	{
		loadingWindow.gameObject.SetActive(true);
	}

	private void OnChangeProgress(float progress)
	{
		progressBar.width = (int)(startSize * progress);
	}
	
	private void OnError(string error)
	{
		// Errors and failures both hide the window and log the message.
		loadingWindow.gameObject.SetActive(false);
		Debug.LogError(error);
	}

	private void OnLoadSuccessful()
	{
		loadingWindow.gameObject.SetActive(false);
	}

	private void OnLoadFailed(string error)
	{
		loadingWindow.gameObject.SetActive(false);
		Debug.LogError(error);
	}
}
