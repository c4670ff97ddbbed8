// Stand-in for Unibill's PurchaseEvent: a completed purchase with the receipt the store issued.
namespace Unibill
{
	public class PurchaseEvent
	{
		public PurchasableItem PurchasedItem { get; private set; }
		public string Receipt { get; private set; }
		public string TransactionId { get; private set; }

		public PurchaseEvent(PurchasableItem item, string receipt, string transactionId)
		{
			PurchasedItem = item;
			Receipt = receipt;
			TransactionId = transactionId;
		}
	}
}
