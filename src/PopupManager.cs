using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the game's popups one at a time from a queue. The popup for a model is made from the prefab
/// that Resources holds under "Popups/" and its PopupType, or "Popups/Default" when there is none.
/// A model whose id is already showing or queued is dropped.
/// </summary>
public class PopupManager : IZSingleton<PopupManager>
{
	public AudioClip outOfCoinsSound;
	public AudioClip needGoldSound;
	public AudioClip tournamentWonSound;

	public List<PopupModel> popupQueue = new List<PopupModel>();

	private PopupModel currentModel;
	private NGUIPopup currentPopup;

	public void AddPopup(PopupModel model, bool forceAsFirst)
	{
		if ((currentModel != null && currentModel.isEqualTo(model)) || popupQueue.Exists(model.isEqualTo)) {
			return;
		}
		if (forceAsFirst) {
			popupQueue.Insert(0, model);
		} else {
			popupQueue.Add(model);
		}
		ShowNextPopup();
	}

	public void CloseCurrentPopup()
	{
		if (currentPopup == null) {
			return;
		}
		PopupModel model = currentModel;
		currentPopup.Close();
		currentPopup = null;
		currentModel = null;
		if (model.popupClosedCallback != null) {
			model.popupClosedCallback();
		}
		ShowNextPopup();
	}

	public void CloseAllAndCleanQueue()
	{
		popupQueue.Clear();
		CloseCurrentPopup();
	}

	private void ShowNextPopup()
	{
		if (currentPopup != null || popupQueue.Count == 0) {
			return;
		}
		PopupModel model = popupQueue[0];
		popupQueue.RemoveAt(0);
		GameObject prefab = Resources.Load<GameObject>("Popups/" + model.pType) ?? Resources.Load<GameObject>("Popups/Default");
		currentModel = model;
		currentPopup = ((GameObject)Instantiate(prefab)).GetComponent<NGUIPopup>();
		currentPopup.Open(model, delegate {
			model.confirmedAction = true;
			CloseAndCall(model.popupConfirmedCallback);
		}, delegate {
			model.cancelledAction = true;
			CloseAndCall(model.popupCancelledCallback);
		});
		if (model.popupOpenedCallback != null) {
			model.popupOpenedCallback();
		}
	}

	private void CloseAndCall(Action callback)
	{
		CloseCurrentPopup();
		if (callback != null) {
			callback();
		}
	}
}
