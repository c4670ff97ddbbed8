// Stand-in for the Swrve SDK object behind SwrveComponent.SDK: holds the listeners, records events. No campaigns, so no messages are shown.
using System.Collections.Generic;
using System.Linq;
using Swrve.Messaging;

public class SwrveSDK
{
	public ISwrveCustomButtonListener GlobalCustomButtonListener;
	public ISwrveMessageListener GlobalMessageListener;

	public void NamedEvent(string name, Dictionary<string, string> payload)
	{
		SwrveComponent.Record("NamedEvent " + name + (payload == null ? "" : " " + string.Join(", ", payload.Select(p => p.Key + "=" + p.Value))));
	}

	public void Iap(int quantity, string productId, double price, string currency)
	{
		SwrveComponent.Record("Iap " + quantity + " " + productId + " " + price + " " + currency);
	}
}
