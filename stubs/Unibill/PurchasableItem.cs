// Stand-in for Unibill's PurchasableItem (global, as the callers name it unqualified): a product of the store.
public class PurchasableItem
{
	public string Id { get; private set; }

	public PurchasableItem(string id)
	{
		Id = id;
	}

	public override string ToString()
	{
		return Id;
	}
}
