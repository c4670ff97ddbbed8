/*
 * Runs one popup on screen. Awake attaches the object under the camera that renders the NGUILayer
 * layer and takes that camera's position and rotation. Open stores the model and the two
 * callbacks, fills the widgets by popup type, plays the opening tweens and sound, and can pause
 * time. Confirm and cancel either run the stored callback or close the popup. When the model
 * carries an alert, the choice is first kept in confirmedPopup and the alert is accepted through
 * UserManager, and the matching path runs only after a successful reply. Close clears the
 * callbacks, reverses the tweens, can destroy the object and restores the time scale.
 */
using System;
using UnityEngine;

public class NGUIPopup : MonoBehaviour {

	public string NGUILayer = "UI";

	public UILabel contentMessage;
	public UILabel buttonText;
	public UISprite contentImg;
 	public UISprite titleImg;
 	public GameObject button;
 	public GameObject closeButton;
	public Transform tweenContainer;
	public AudioSource popupAudioSource;

	/// <summary>
	/// Set by Open and cleared by Close; while null, confirming closes the popup.
	/// </summary>
	private Action confirmCallBack = null;
	private Action cancelCallBack = null;
	/// <summary>
	/// Assigned in Open and read by OnConfim, OnCancel, Close and the alert reply, so those assume
	/// Open has already run.
	/// </summary>
	public PopupModel model;

	[SerializeField]
	private bool anchored = false;

	/// <summary>
	/// Stops a second accept request from being sent while one is pending; the reply handler clears
	/// it.
	/// </summary>
	private bool acceptingAlert = false;
	/// <summary>
	/// Records whether the alert was accepted from confirm or cancel, so AcceptedModelAlert
	/// continues down the same path.
	/// </summary>
	private bool confirmedPopup;

	void Awake(){
		Camera camera = NGUITools.FindCameraForLayer(LayerMask.NameToLayer(NGUILayer));
		popupAudioSource = gameObject.GetComponent<AudioSource>();

		if(camera){
			transform.parent = camera.transform;
			// Assigning parent keeps the world transform, so the local scale is reset to one here
			// to drop any scale picked up from the camera's hierarchy.
			transform.localScale = Vector3.one;
			transform.position = camera.transform.position;
			transform.rotation = camera.transform.rotation;
			if(anchored){
				transform.GetComponent<UIWidget>().SetAnchor(camera.transform);
			}
		}
		else{
			Debug.LogError("NGUIPopup need a UICamera in the scene and a correct GUI Layer parameter to work properly.");
		}

	}

	public void Open(PopupModel popup, Action confirmCallBack, Action cancelCallBack){
		model = popup;
		// Widgets are filled before the tweens start, so the content is already set as the popup
		// animates in.
		PerformCustomInitializationsForPopupModel(popup);

		// The opening sound plays only when the model has a clip, Awake found an AudioSource and
		// the profile has sounds on.
		if(model.openingSound != null && popupAudioSource != null && ProfileSettingsManager.SoundsActive) {
			popupAudioSource.PlayOneShot(model.openingSound);
		}

		// Plays forward every UITweener under tweenContainer in tween group 1; Close plays the
		// same group in reverse.
		PlayTweenAll(tweenContainer, 1, true);

		this.confirmCallBack = confirmCallBack;
		this.cancelCallBack = cancelCallBack;

		// A time scale of zero freezes scaled time for the whole game; Close sets it to 1, not
		// back to any earlier value.
		if (model.mustStopTime)
		{
			Time.timeScale = 0.0f;	
		}
	}

	/// <summary>
	/// The checks read model rather than the argument; Open assigns model = popup just before
	/// calling, so both refer to the same object. Type-specific controllers must sit on this same
	/// GameObject, and if one is missing the error is logged and the popup still opens.
	/// </summary>
	void PerformCustomInitializationsForPopupModel (PopupModel popup){
		if (model.pType == PopupType.Normal|| model.pType == PopupType.WelcomeBonus)
		{
			contentMessage.text = popup.contentText;
			buttonText.text = popup.buttonText;
			contentImg.spriteName = popup.contentImage;
			titleImg.spriteName = popup.titleImage;
 			button.SetActive(true);
 			closeButton.SetActive(true);
		}

		// Only the image and text are set here; the button and close button keep whatever active
		// state the prefab gives them.
		if (model.pType == PopupType.NoInteraction)
		{
			contentImg.spriteName = popup.contentImage;
			contentMessage.text = popup.contentText;
		}
		
		if (model.pType == PopupType.LevelUp)
		{
			LevelUpPopupController levelUpController = gameObject.GetComponent<LevelUpPopupController>();
			if (levelUpController == null){
				Debug.LogError("Cannot find LevelUpPopupController component in the current popup");
			}
			else{
				levelUpController.UpdateWithModel(popup);
			}
		}

		if (model.pType == PopupType.TournamentJoin)
		{
			JoinTournamentPopupController joinTournamentPopupController = gameObject.GetComponent<JoinTournamentPopupController>();
			if (joinTournamentPopupController == null){
				Debug.LogError("Cannot find JoinTournamentPopupController component in the current popup");
			}
			else{
				joinTournamentPopupController.UpdateWithModel(popup);
			}
		}
		
		if (model.pType == PopupType.TournamentEnded)
		{
			TournamentEndedPopupController tournamentEndedPopupController = gameObject.GetComponent<TournamentEndedPopupController>();
			if (tournamentEndedPopupController == null){
				Debug.LogError("Cannot find TournamentEndedPopupController component in the current popup");
			}
			else{
				tournamentEndedPopupController.UpdateWithModel(popup);
			}
		}
		
		if (model.pType == PopupType.TournamentWon)
		{
			TournamentWonPopupController tournamentWonPopupController = gameObject.GetComponent<TournamentWonPopupController>();
			if (tournamentWonPopupController == null){
				Debug.LogError("Cannot find TournamentWonPopupController component in the current popup");
			}
			else{
				tournamentWonPopupController.UpdateWithModel(popup);
			}
		}
		
		if (model.pType == PopupType.TournamentWinners)
		{
			TournamentWinnersPopupController tournamentWinnersPopupController = gameObject.GetComponent<TournamentWinnersPopupController>();
			if (tournamentWinnersPopupController == null){
				Debug.LogError("Cannot find TournamentWinnersPopupController component in the current popup");
			}
			else{
				tournamentWinnersPopupController.UpdateWithModel(popup);
			}
		}

		if (model.pType == PopupType.TournamentCompleted)
		{
			TournamentCompletedPopupController tournamentCompletedPopupController = gameObject.GetComponent<TournamentCompletedPopupController>();
			if (tournamentCompletedPopupController == null){
				Debug.LogError("Cannot find TournamentCompletedPopupController component in the current popup");
			}
			else{
				tournamentCompletedPopupController.UpdateWithModel(popup);
			}
		}

	}
	
	public void Close(bool destroy = true){
		// Callbacks are cleared first, so a press after this point falls through to Close instead
		// of reaching the caller's handlers.
		this.confirmCallBack = null;
		this.cancelCallBack = null;

		PlayTweenAll(tweenContainer, 1, false);
		if (destroy) {
			// Unity defers Destroy until the end of the frame, so the time-scale reset below still
			// runs.
			GameObject.Destroy(gameObject);
		}

		if (model.mustStopTime) {
			Time.timeScale = 1.0f;	
		}
	}

	/// <summary>
	/// With an alert attached, the confirm path waits for AcceptedModelAlert to report success
	/// before running.
	/// </summary>
	public void OnConfim() {
		if (model.alert != null) {
			confirmedPopup = true;
			AcceptModelAlert();
		} else {
			OnConfirmPrivate();		
		}
	}

	private void OnConfirmPrivate() {
		if (confirmCallBack != null){
			confirmCallBack();
		}else {
			Close();
		}
	
	}

	public void OnCancel() {
		if (model.alert != null) {
			confirmedPopup = false;
			AcceptModelAlert();
		} else {
			OnCancelPrivate();
		}
	}

	public void OnCancelPrivate() {
		if (cancelCallBack != null){

			cancelCallBack();
		}else {
			Close();
		}
	}

	/// <summary>
	/// The request carries the current user's app token and id and the alert's id, with
	/// AcceptedModelAlert as the reply handler.
	/// </summary>
	public void AcceptModelAlert() {
		if (!acceptingAlert) {
			acceptingAlert = true;
			User aux = UserManager.Instance.currentUser;
			UserManager.Instance.alertHelper.AcceptAlert(aux.appToken, aux.userId, model.alert.alertID, AcceptedModelAlert);
		} else {
			Debug.Log("already accepting the alert");
		}
	}

	public void AcceptedModelAlert(AcceptAlertResult result, bool success) {

		acceptingAlert = false;
		// On failure the flag is cleared but neither callback runs, so the popup stays open and
		// another press retries.
		if (!success) {
			Debug.LogError("could not accept alert: " + model.alert);
		} else {
			Debug.Log("accepted alert: " + model.alert + "\n" + result);

			if (confirmedPopup) {
				OnConfirmPrivate();
			} else {
				OnCancelPrivate();
			}

		}
	}


	public static void PlayTweenAll(Transform tweenContainer, int groups, bool forward) {
		// Without the includeInactive argument, tweens on inactive children are not found; tweens
		// whose group is not equal to groups are left alone.
		UITweener[] tweenList = tweenContainer.GetComponentsInChildren<UITweener>();
		foreach (UITweener tween in tweenList) {
			if (tween.tweenGroup == groups) {
				if (forward)
					tween.PlayForward();
				else
					tween.PlayReverse();
			}
		}
	}

}
