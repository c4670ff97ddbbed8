// Stand-in for Unibill's Unibiller: a store that answers every purchase unpaid unless a test has paid the next one.
using System;
using System.Collections.Generic;

namespace Unibill
{
	public static class Unibiller
	{
		public static event Action<PurchaseEvent> onPurchaseCompleteEvent;
		public static event Action<PurchaseFailedEvent> onPurchaseFailed;
		// Never raised: this store does not defer purchases.
		public static Action<PurchasableItem> onPurchaseDeferred;

		// Receipt format: "receipt:<transaction id>:<product id>". The server stand-in credits only these.
		public static readonly HashSet<string> IssuedReceipts = new HashSet<string>();

		private static List<PurchasableItem> items = new List<PurchasableItem>();
		private static bool nextPurchasePaid;
		private static int transactionCount;

		// The only way to make a purchase succeed: the next initiatePurchase completes, paid.
		public static void PayNextPurchase()
		{
			nextPurchasePaid = true;
		}

		public static void Initialise(List<ProductDefinition> products)
		{
			items = products.ConvertAll(p => new PurchasableItem(p.Id));
		}

		public static void initiatePurchase(string productId, string developerPayload)
		{
			PurchasableItem item = items.Find(i => i.Id == productId);
			if (item == null)
			{
				Console.WriteLine("Unibiller: unknown product " + productId);
				onPurchaseFailed?.Invoke(new PurchaseFailedEvent(new PurchasableItem(productId), PurchaseFailureReason.ItemUnavailable));
				return;
			}
			if (!nextPurchasePaid)
			{
				Console.WriteLine("Unibiller: purchase of " + productId + " not paid");
				onPurchaseFailed?.Invoke(new PurchaseFailedEvent(item, PurchaseFailureReason.PaymentDeclined));
				return;
			}
			nextPurchasePaid = false;
			string transactionId = "txn-" + (++transactionCount);
			string receipt = "receipt:" + transactionId + ":" + productId;
			IssuedReceipts.Add(receipt);
			Console.WriteLine("Unibiller: purchase of " + productId + " paid, " + transactionId);
			onPurchaseCompleteEvent?.Invoke(new PurchaseEvent(item, receipt, transactionId));
		}
	}
}
