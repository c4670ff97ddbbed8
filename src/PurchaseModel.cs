/*
 * Holds one purchase: the package being bought and the four callbacks that report its completion,
 * cancellation, failure or deferral, each receiving the package along with the event or item.
 */
using System;

public class PurchaseModel
{
    public Action<Unibill.PurchaseEvent, Package> onPurchaseComplete;
    public Action<Unibill.PurchaseFailedEvent, Package> onPurchaseCancelled;
    public Action<Unibill.PurchaseFailedEvent, Package> onPurchaseFailed;
    public Action<PurchasableItem, Package> onPurchaseDeferred;
    public Package pkg;

    /// <summary>
    /// Stores the arguments as given; a callback passed as null is kept as null.
    /// </summary>
    public PurchaseModel(Package pkg, Action<Unibill.PurchaseEvent, Package> onPurchaseComplete, Action<Unibill.PurchaseFailedEvent, Package> onPurchaseCancelled, Action<Unibill.PurchaseFailedEvent, Package> onPurchaseFailed, Action<PurchasableItem, Package> onPurchaseDeferred)
    {
        this.pkg = pkg;
        this.onPurchaseComplete = onPurchaseComplete;
        this.onPurchaseFailed = onPurchaseFailed;
        this.onPurchaseCancelled = onPurchaseCancelled;
        this.onPurchaseDeferred = onPurchaseDeferred;
    }
}
