/*
 * Connects Unibill store purchases to server-side receipt validation. Init creates empty tables,
 * and PrepopulateWithPackagesAndInitialise gathers packages, registers each with Unibiller as
 * consumable and subscribes to the store events. PurchasePackage stores the caller's callbacks in
 * pendingPurchases keyed by package id, so only one purchase per package can be in flight, and
 * starts the store purchase. The event handlers look up that entry, run the matching callback, and
 * remove it on completion, cancellation or failure but not on deferral. ValidatePurchase sends the
 * receipt to the server one validation at a time and reports through a stored callback.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;

using Unibill;

[Prefab]
public class IAPManager : IZSingleton<IAPManager> 
{
    /// <summary>
    /// Keyed by package id, which Unibill reports back as PurchasableItem.Id; an entry lives from
    /// PurchasePackage until completion, cancellation or failure.
    /// </summary>
    private Dictionary<string, PurchaseModel> pendingPurchases;
    public List<Package> allAvailablePackages;

    /// <summary>
    /// A single validation slot: a non-null callback means a validation is in flight.
    /// </summary>
    private Action<ValidatePaymentResult> pendingValidationCallback;
    private Package pendingValidationPkg;

    override public void Init()
    {
        pendingPurchases = new Dictionary<string, PurchaseModel>();
        allAvailablePackages = new List<Package>();
    }

    public void PrepopulateWithPackagesAndInitialise(Promotions promotions, List<PaywallData> paywallDataList)
    {
        List<Package> packages = new List<Package>();
        // Promotion packages come first, then paywall packages; duplicates across sources are
        // kept.
        foreach(SalesPromotion sp in promotions.salesPromotions)
        {
            packages.AddRange(sp.packages);
        }

        foreach(PaywallData paywall in paywallDataList)
        {
            packages.AddRange(paywall.packagesList);
        }
        
        PrepopulateWithPackagesAndInitialise(packages);       
    }

    public void PrepopulateWithPackagesAndInitialise(List<Package> packages)
    {
        List<ProductDefinition> consumablePackages = new List<ProductDefinition>();
        // Replaces the list, so GetPackageByID only finds packages from the latest call.
        allAvailablePackages = packages;

        // An empty list still initializes Unibiller, with no products and only a warning.
        if(packages.Count > 0)
        {
            foreach(Package pkg in packages)
            {
                ProductDefinition productDef = new ProductDefinition(pkg.packageID, PurchaseType.Consumable);              
                consumablePackages.Add(productDef);   
            }
        }
        else 
        {
            Debug.LogWarning("PrepopulateWithPackagesAndInitialise: no packages to preload!");
        }

        Unibiller.Initialise(consumablePackages);    

        // Each login calls this again, so the handlers are removed first and every store event
        // runs each handler once.
        Unibiller.onPurchaseCompleteEvent -= OnPurchaseCompleteEvent;
        Unibiller.onPurchaseFailed -= OnPurchaseFailed;
        Unibiller.onPurchaseDeferred -= OnPurchaseDeferred;
        Unibiller.onPurchaseCompleteEvent += OnPurchaseCompleteEvent;
        Unibiller.onPurchaseFailed += OnPurchaseFailed;
        Unibiller.onPurchaseDeferred += OnPurchaseDeferred;
    }
    
    public Package GetPackageByID(string packageID) 
    {      
        Package retPackage = null;
        // Linear search where the first match wins; an unknown id is logged and null is returned.
        foreach (Package package in allAvailablePackages) {
            if(package.packageID.Equals(packageID)) {
                retPackage = package;
                break;
            }
        }
        if(retPackage == null) {
            Debug.LogError("IAP PACKAGE NOT FOUND: " + packageID);
        }

        return retPackage;
    }
    
    public void PurchasePackage(Package pkg, Action<PurchaseEvent, Package> onPurchaseComplete,
                                   Action<PurchaseFailedEvent, Package> onPurchaseCancelled, Action<PurchaseFailedEvent,Package> onPurchaseFailed, Action<PurchasableItem,Package> onPurchaseDeferred)
    {
        // A second purchase of the same package while one is pending returns without calling any
        // callback.
        if(pendingPurchases.ContainsKey(pkg.packageID))
        {
            Debug.LogWarning("a purchase is already in progress for item " + (pkg.packageID));

            return;
        }

        PurchaseModel purchase = new PurchaseModel(pkg, onPurchaseComplete, onPurchaseCancelled, onPurchaseFailed, onPurchaseDeferred);
        pendingPurchases.Add(pkg.packageID, purchase);

        // The result arrives later through one of the subscribed store events.
        Unibiller.initiatePurchase(pkg.packageID, string.Empty);
    }
    
    private void OnPurchaseCompleteEvent(PurchaseEvent purchaseEvent)
    {
        PurchasableItem item = purchaseEvent.PurchasedItem;
        string receipt = purchaseEvent.Receipt;

        // Completions with no pending entry are only logged and run no callback.
        if(pendingPurchases.ContainsKey(item.Id)) {
            PurchaseModel pendingPurchase = pendingPurchases[item.Id];      
            
            Debug.Log("OnPurchaseCompleteEvent " + (item) + " receipt: " + receipt + " price: " + pendingPurchase.pkg.price);
            // The paywall is hidden only when a completion callback was supplied.
            if(pendingPurchase.onPurchaseComplete != null) {
                pendingPurchase.onPurchaseComplete(purchaseEvent, pendingPurchase.pkg);
                IZSingleton<PaywallManager>.Instance.HidePaywallPopup();
            }
      
            // Removing the entry after the callback lets a new purchase of this package start.
            PurchaseInProgressEnded(item.Id);
        } else {
            Debug.Log("OnPurchaseCompleteEvent " + (item) + ". Item wasn't in pending, but should be there !!!");
        }
    }
    
    private void OnPurchaseCancelled(PurchaseFailedEvent item)
    {
        Debug.Log("OnPurchaseCancelled " + (item));
        PurchaseModel pendingPurchase = pendingPurchases[item.PurchasedItem.Id];
        if(pendingPurchase.onPurchaseCancelled != null) {
            pendingPurchase.onPurchaseCancelled(item, pendingPurchase.pkg);
        }
        
        PurchaseInProgressEnded(item.PurchasedItem.Id);
    }
    
    private void OnPurchaseFailed(PurchaseFailedEvent item)
    {
        Debug.Log("OnPurchaseFailed " + (item));
        // A user cancellation goes to the cancel callback and every other reason to the failed
        // callback; both end the pending purchase.
        if(item.Reason == PurchaseFailureReason.UserCancelled) {
            OnPurchaseCancelled(item);
            return;
        }

        PurchaseModel pendingPurchase = pendingPurchases[item.PurchasedItem.Id];
        if(pendingPurchase.onPurchaseFailed != null) {
            pendingPurchase.onPurchaseFailed(item, pendingPurchase.pkg);
        }

        PurchaseInProgressEnded(item.PurchasedItem.Id);
    }
    
    private void OnPurchaseDeferred(PurchasableItem item)
    {
        Debug.Log("OnPurchaseDeferred " + (item));
        // Deferral keeps the entry, so the package stays blocked until a completion or failure
        // event arrives for it.
        PurchaseModel pendingPurchase = pendingPurchases[item.Id];
        if(pendingPurchase.onPurchaseDeferred != null) {
            pendingPurchase.onPurchaseDeferred(item, pendingPurchase.pkg);
        }
    }
    
    private void PurchaseInProgressEnded(string pkgId)
    {
        pendingPurchases.Remove(pkgId);
    }
    
    public bool ValidatePurchase(PurchaseEvent purchaseEvent, Package pkg, Action<ValidatePaymentResult> resultCallBack) 
    {
        // While another validation is pending, the request is refused with false and its callback
        // is never called.
        if(pendingValidationCallback != null)
        {
            Debug.LogWarning("ValidatePurchase already pending");
            return false;
        }

        pendingValidationCallback = resultCallBack;
        pendingValidationPkg = pkg;

        PurchasableItem item = purchaseEvent.PurchasedItem;
        string receipt = purchaseEvent.Receipt;

        User currentUser = IZSingleton<UserManager>.Instance.currentUser;

        Debug.Log("validating for transID: " + purchaseEvent.TransactionId);

        // Sends the user's app token and id with the receipt and transaction id; the reply arrives
        // in ValidatePurchaseSuccess or ValidatePurchaseFailed.
        IZSingleton<Connection>.Instance.ValidatePayment(
            ValidatePurchaseSuccess, 
            ValidatePurchaseFailed, 
            currentUser.appToken, 
            currentUser.userId, 
            receipt,
            purchaseEvent.TransactionId);        

        return true;
    }
    
    public void ValidatePurchaseSuccess(WWW www) 
    {   
        // The body is decoded as UTF-8 and parsed into ValidatePaymentResult whatever its content.
        string output = Encoding.UTF8.GetString(www.bytes);
        ValidatePaymentResult result = new ValidatePaymentResult(output);
        
        Debug.Log("ValidatePurchaseSuccess " + (result) + " - " + output);
     
        if(pendingValidationCallback != null) 
        {
            pendingValidationCallback(result);
        }

        // The analytics event uses the stored package's id and price and runs after the caller's
        // callback.
        Analytics.SendIAPEvent(1, pendingValidationPkg.packageID, pendingValidationPkg.price);
        
        // Clearing both slots lets the next ValidatePurchase proceed.
        pendingValidationCallback = null;
        pendingValidationPkg = null;
    }

    public void ValidatePurchaseFailed(WWW www, int parsedError) 
    {
        Debug.Log("ValidatePurchaseFailed " + (www.error) + (www.text));

        if(pendingValidationCallback != null)
        {
            // A failure is reported as a null result, with no analytics event, and frees the slot
            // just as success does.
            pendingValidationCallback(null);
        }  
        
        pendingValidationPkg = null;

        pendingValidationCallback = null;
    }
}
