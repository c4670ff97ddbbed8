// Stand-in for Unibill's PurchaseFailedEvent and PurchaseFailureReason: a purchase that ended unpaid.
namespace Unibill
{
	public enum PurchaseFailureReason
	{
		UserCancelled,
		PaymentDeclined,
		ItemUnavailable
	}

	public class PurchaseFailedEvent
	{
		public PurchasableItem PurchasedItem { get; private set; }
		public PurchaseFailureReason Reason { get; private set; }

		public PurchaseFailedEvent(PurchasableItem item, PurchaseFailureReason reason)
		{
			PurchasedItem = item;
			Reason = reason;
		}

		public override string ToString()
		{
			return PurchasedItem + " " + Reason;
		}
	}
}
