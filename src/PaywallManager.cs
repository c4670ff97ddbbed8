using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Opens the store (the PaywallController of the Paywall popup) through PopupManager and tells its
/// listeners when it closes and when a purchase was verified.
/// </summary>
public class PaywallManager : IZSingleton<PaywallManager>
{
	private const long PAYWALL_POPUP_ID = 7290001;

	public PaywallTab paywallStatusPreselected = PaywallTab.Empty;
	public PaywallTab promotionPaywallTab = PaywallTab.Empty;
	public List<Package> promotionPackages;

	public List<EventDelegate> OnPaywallPopupClosed = new List<EventDelegate>();
	public List<EventDelegate> OnPaywallPurchaseCompletedAndVerified = new List<EventDelegate>();

	public void ShowPaywallPopup()
	{
		PopupModel model = new PopupModel(PAYWALL_POPUP_ID, PopupType.Paywall, null, PaywallPopupOpened, PaywallPopupClosed);
		model.mustStopTime = false;
		IZSingleton<PopupManager>.Instance.AddPopup(model, true);
	}

	public void HidePaywallPopup()
	{
		if (FindObjectOfType<PaywallController>() != null) {
			IZSingleton<PopupManager>.Instance.CloseCurrentPopup();
		}
	}

	public void PaywallPopupCompletedAndVerifiedPurchase()
	{
		EventDelegate.Execute(OnPaywallPurchaseCompletedAndVerified);
	}

	private void PaywallPopupOpened()
	{
		PaywallController paywallController = FindObjectOfType<PaywallController>();
		paywallController.ResetSelectionValues();
		paywallController.Setup();
	}

	/// <summary>
	/// A sale's packages and tab are for the one opening that the sale made.
	/// </summary>
	private void PaywallPopupClosed()
	{
		promotionPaywallTab = PaywallTab.Empty;
		promotionPackages = null;
		EventDelegate.Execute(OnPaywallPopupClosed);
	}
}
