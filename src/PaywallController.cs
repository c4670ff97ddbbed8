/*
 * Runs a three-tab paywall for coins, spins and bundles. Setup enables tabs from the user's
 * paywall metadata, then selects either the tab preselected in PaywallManager, which it then
 * clears, or the first enabled tab. Selecting a tab swaps the tab sprites, fills the entry rows
 * from that tab's packages and sets the promotion image. Row buy buttons map a row index to the
 * packages last shown and start a purchase through IAPManager. A completed purchase is validated,
 * retried every half second while validation cannot start, and a successful validation updates the
 * user's wallet and notifies PaywallManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Unibill;

public class PaywallController : MonoBehaviour
{
	public UIButton coinsBtnSprite;
	public UIButton spinsBtnSprite;
	public UIButton bundlesBtnSprite;

	//NGUI buttons
	public UIButton getFreeCoinsBtn;

	public UITexture promotionImgSprite;
	public Texture2D promotionDefaultImg;
	
	/// <summary>
	/// Filled by UpdatePaywall using the same index as the package list, so a list longer than this
	/// array throws.
	/// </summary>
	public PaywallEntry[] paywallEntries;

	/// <summary>
	/// Rebuilt by each UpdatePaywall in display order, so a row index maps straight to its package.
	/// </summary>
	private List<Package> visiblePackages;

	/// <summary>
	/// The Select methods return early when this already matches, so ResetSelectionValues is needed
	/// before a later Setup can refill the same tab.
	/// </summary>
	private PaywallTab paywallStatus = PaywallTab.Empty;
	/// <summary>
	/// Row of the last package flagged bestValue, or 2 if none is flagged; UpdatePaywall sets it.
	/// </summary>
	private int defaultSelectedRow = -1;

	public void Setup() {
		PaywallMetaData metaData = UserManager.Instance.currentUser.paywallMetaData;
		if (metaData.displayCoinsTab) {
			coinsBtnSprite.isEnabled = true;
		} else {
			coinsBtnSprite.isEnabled = false;		
		}
		if (metaData.displaySpinsTab) {
			spinsBtnSprite.isEnabled = true;
		} else {
			spinsBtnSprite.isEnabled = false;		
		}
		
		if (metaData.displayBundlesTab) {
			bundlesBtnSprite.isEnabled = true;
		} else {
			bundlesBtnSprite.isEnabled = false;		
		}
		
		// A preselected tab is selected even when its tab button is disabled. With no preselection
		// and no enabled tab, nothing is selected and the status stays as it was.
		if (PaywallManager.Instance.paywallStatusPreselected == PaywallTab.Empty) {
			if (metaData.displayCoinsTab) {
				SelectCoinsTab();
			} else if (metaData.displaySpinsTab) {
				SelectSpinsTab();
			} else if (metaData.displayBundlesTab) {
				SelectBundlesTab();
			}			
		} else {
			switch (PaywallManager.Instance.paywallStatusPreselected) {
			case PaywallTab.Coins:
				SelectCoinsTab();
				break;
			case PaywallTab.Spins:
				SelectSpinsTab();
				break;
			case PaywallTab.Bundles:
				SelectBundlesTab();
				break;
			}
			PaywallManager.Instance.paywallStatusPreselected = PaywallTab.Empty;
		}
		// Each Select method also sets the image; this call covers a Select that returned early
		// because its tab was already current.
		SetPromotionImg();
	}

	public void ResetSelectionValues() {

		paywallStatus = PaywallTab.Empty;
	}

	private void SetPromotionImg() {
		// Entries 0, 1 and 2 of paywallDataList hold coins, spins and bundles data. A missing
		// texture falls back to promotionDefaultImg, and an Empty status leaves the image
		// unchanged.
		switch(paywallStatus){
		case PaywallTab.Coins: 
			if (UserManager.Instance.paywallDataList[0].promotionImageTexture != null){
				promotionImgSprite.mainTexture = UserManager.Instance.paywallDataList[0].promotionImageTexture;
			}else{
				promotionImgSprite.mainTexture = promotionDefaultImg;
			}
			break;
		case PaywallTab.Spins: 
			if (UserManager.Instance.paywallDataList[1].promotionImageTexture != null){
				promotionImgSprite.mainTexture = UserManager.Instance.paywallDataList[1].promotionImageTexture;
			}else{
				promotionImgSprite.mainTexture = promotionDefaultImg;
			}
			break;
		case PaywallTab.Bundles: 
			if (UserManager.Instance.paywallDataList[2].promotionImageTexture != null){
				promotionImgSprite.mainTexture = UserManager.Instance.paywallDataList[2].promotionImageTexture;
			}else{
				promotionImgSprite.mainTexture = promotionDefaultImg;
			}
			break;
		}
	}

	public void UpdatePaywall() {
		visiblePackages = new List<Package>();

		defaultSelectedRow = -1;

		switch (paywallStatus) {
		case PaywallTab.Coins:
				
			PaywallData paywallData0;
			//Set chips packages
			if (PaywallManager.Instance.promotionPaywallTab == PaywallTab.Coins){
				paywallData0 = new PaywallData();
				paywallData0.packagesList = PaywallManager.Instance.promotionPackages;
			}else{
				paywallData0 = UserManager.Instance.paywallDataList[0];
			}
				
			for(int i = 0; i<paywallData0.packagesList.Count; i++){
				Package currPackage = paywallData0.packagesList[i];

				// Credit amounts are floored to int, and both the base and the final credit are
				// shown.
				paywallEntries[i].SetCoinsEntry(Mathf.FloorToInt(currPackage.purchaseCredit.chips), currPackage.discountDescription, Mathf.FloorToInt(currPackage.finalpurchaseCredit.chips), currPackage.price, currPackage.bestValue, currPackage.mostPopular);
				visiblePackages.Add(currPackage);
				
				// If several packages are flagged bestValue, the last one wins.
				if (currPackage.bestValue == true) {
					defaultSelectedRow = i;
				}
			}
			break;
		case PaywallTab.Spins:
			PaywallData paywallData1;
			//Set Spins packages
			if (PaywallManager.Instance.promotionPaywallTab == PaywallTab.Spins){
				paywallData1 = new PaywallData();
				paywallData1.packagesList = PaywallManager.Instance.promotionPackages;
			}else{
				paywallData1 = UserManager.Instance.paywallDataList[1];
			}
			
			for(int i = 0; i<paywallData1.packagesList.Count; i++){
				Package currPackage = paywallData1.packagesList[i];
				
				paywallEntries[i].SetSpinsEntry(Mathf.FloorToInt(currPackage.purchaseCredit.spins), currPackage.discountDescription, Mathf.FloorToInt(currPackage.finalpurchaseCredit.spins), currPackage.price, currPackage.bestValue, currPackage.mostPopular);
				
				visiblePackages.Add(currPackage);
				
				if (currPackage.bestValue == true) {
					defaultSelectedRow = i;
				}
			}
			break;
		case PaywallTab.Bundles:
			PaywallData paywallData2;
			//Set Bundles packages
			if (PaywallManager.Instance.promotionPaywallTab == PaywallTab.Bundles){
				paywallData2 = new PaywallData();
				paywallData2.packagesList = PaywallManager.Instance.promotionPackages;
			}else{
				paywallData2 = UserManager.Instance.paywallDataList[2];
			}
			
			for(int i = 0; i<paywallData2.packagesList.Count; i++){
				Package currPackage = paywallData2.packagesList[i];
				
				// Bundle rows show chips and spins from purchaseCredit; finalpurchaseCredit is not
				// passed for this tab.
				paywallEntries[i].SetBundlesEntry(Mathf.FloorToInt(currPackage.purchaseCredit.chips), Mathf.FloorToInt(currPackage.purchaseCredit.spins), currPackage.discountDescription, currPackage.price, currPackage.bestValue, currPackage.mostPopular);
				
				visiblePackages.Add(currPackage);
				
				if (currPackage.bestValue == true) {
					defaultSelectedRow = i;
				}
			}
			break;
		}

		// Example: a list of four packages with none flagged bestValue leaves -1 here, which
		// becomes row 2.
		if (defaultSelectedRow == -1) {
			defaultSelectedRow = 2;
		}
	}

	//NGUI Package Selector
	public void SelectCoinsTab() {

		if (paywallStatus == PaywallTab.Coins)
			return;

		paywallStatus = PaywallTab.Coins;

		coinsBtnSprite.normalSprite = "coins_tab_on";
		spinsBtnSprite.normalSprite = "spins_tab_off";
		bundlesBtnSprite.normalSprite = "bundles_tab_off";

		UpdatePaywall();
		SetPromotionImg();
	}
	
	public void SelectSpinsTab() {

		if (paywallStatus == PaywallTab.Spins)
			return;
		
		
		paywallStatus = PaywallTab.Spins;

		coinsBtnSprite.normalSprite = "coins_tab_off";
		spinsBtnSprite.normalSprite = "spins_tab_on";
		bundlesBtnSprite.normalSprite = "bundles_tab_off";
		
		UpdatePaywall();
		SetPromotionImg();
	}
	
	public void SelectBundlesTab() {

		if (paywallStatus == PaywallTab.Bundles)
			return;
		
		paywallStatus = PaywallTab.Bundles;
		
		coinsBtnSprite.normalSprite = "coins_tab_off";
		spinsBtnSprite.normalSprite = "spins_tab_off";
		bundlesBtnSprite.normalSprite = "bundles_tab_on";

		UpdatePaywall();
		SetPromotionImg();
	}

	private void BuyButtonPressed(int selectedRow) {
		// selectedRow must be below visiblePackages.Count; pressing a row beyond the current tab's
		// packages throws.
		Package package = visiblePackages[selectedRow];
		
		// The four handlers passed are, in order, completed, cancelled, failed and deferred.
		IZSingleton<IAPManager>.Instance.PurchasePackage(package, OnPurchaseCompleted, OnPurchaseCancelled, OnPurchaseFailed, OnPurchaseDeferred);
	}
	
	//NGUI Public entry functions
	
	public void Purchase(Package pkg) {
		
		// Same purchase path as the row buttons, for a package chosen by the caller instead of by
		// row index.
		IZSingleton<IAPManager>.Instance.PurchasePackage(pkg, OnPurchaseCompleted, OnPurchaseCancelled, OnPurchaseFailed, OnPurchaseDeferred);
	}
	
	public void BuyButtonRow0Pressed() {
		BuyButtonPressed(0);
	}
	
	public void BuyButtonRow1Pressed() {
		BuyButtonPressed(1);
	}
	
	public void BuyButtonRow2Pressed() {
		BuyButtonPressed(2);
	}
	
	public void BuyButtonRow3Pressed() {
		BuyButtonPressed(3);
	}
	
	public void BuyButtonRow4Pressed() {
		BuyButtonPressed(4);
	}
	
	public void BuyButtonRow5Pressed() {
		BuyButtonPressed(5);
	}

	public void GetFreeCoinsButtonPressed() {
		AdManager.Instance.ShowRewardedVideo();
	}
	
	//IAP Callbacks
	
	public void OnPurchaseCompleted(PurchaseEvent purchaseEvent, Package pkg) {
		
		Debug.Log("OnPurchaseCompleted " + pkg.packageID);

		// ValidatePurchase returns false when validation cannot start now. The coroutine then
		// calls this method again after the delay, repeating with no limit until validation
		// starts.
		bool validationStarted = IZSingleton<IAPManager>.Instance.ValidatePurchase(purchaseEvent, pkg, PurchaseValidationCallback);

		if (!validationStarted) {

			Debug.LogWarning("delaying OnPurchaseCompleted " + pkg.packageID + " because could not start the validation now");
			StartCoroutine(DelayedOnPurchaseCompleted(purchaseEvent, pkg));

		} 
	}

	public IEnumerator DelayedOnPurchaseCompleted(PurchaseEvent purchaseEvent, Package pkg) {

		// WaitForSeconds counts scaled time, so the wait does not advance while Time.timeScale is
		// 0.
		yield return new WaitForSeconds(0.5f);

		OnPurchaseCompleted(purchaseEvent, pkg);

	}
	
	public void OnPurchaseFailed(PurchaseFailedEvent item, Package pkg) {

		// A failure shows an error popup, while a cancel only logs.
		GlobalPopups.ShowGenericErrorPopup(StringUtils.PurchaseError, false, null, true);
		Debug.Log("OnPurchaseFailed " + pkg.packageID );
	}
	
	public void OnPurchaseCancelled(PurchaseFailedEvent item, Package pkg) {
		
		Debug.Log("OnPurchaseCancelled " + pkg.packageID);
	}
	
	public void OnPurchaseDeferred(PurchasableItem item, Package pkg) {

		GlobalPopups.ShowGenericErrorPopup(StringUtils.PurchaseWaitingForApproval, false, null, true);
		Debug.Log("OnPurchaseDeferred " + pkg.packageID);
	}

	//Validation Callbacks
	
	public void PurchaseValidationCallback(ValidatePaymentResult result) {
		
		// A null result, an unsuccessful result or a missing wallet is logged and stops here, with
		// no wallet update and no PaywallManager notification.
		if (result == null || !result.success || result.newWallet == null) {
			Debug.LogError("PurchaseValidation failed " + result);
			return;
		}

		UserManager.Instance.currentUser.UpdateWithWallet(result.newWallet, false);

		// Called only after the wallet has been updated from the validated result.
		PaywallManager.Instance.PaywallPopupCompletedAndVerifiedPurchase();

	}

}
