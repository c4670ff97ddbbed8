// Stand-in for Unibill's ProductDefinition and PurchaseType: a product id the store is initialised with.
namespace Unibill
{
	public enum PurchaseType
	{
		Consumable
	}

	public class ProductDefinition
	{
		public string Id { get; private set; }

		public ProductDefinition(string id, PurchaseType type)
		{
			Id = id;
		}
	}
}
