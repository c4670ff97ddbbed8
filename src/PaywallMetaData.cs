/*
 * Reads which paywall tabs to show from a JSON object, with displayCoinsTab taken from the
 * DisplayChipsTab key and the spins and bundles flags from their matching keys.
 */
using UnityEngine;

public class PaywallMetaData
{
    public bool displayCoinsTab;
    public bool displaySpinsTab;
    public bool displayBundlesTab;

    public PaywallMetaData(JSONObject jsonObj)
    {
        // A null object is only logged, and every tab stays hidden.
        if (jsonObj == null)
        {
            Debug.LogError("Paywallmetadata initWithJSONObject: jsonObj null");
            return;
        }

        displayCoinsTab = jsonObj["DisplayChipsTab"].b;
        displaySpinsTab = jsonObj["DisplaySpinsTab"].b;
		displayBundlesTab = jsonObj["DisplayBundlesTab"].b;
    }

    public override string ToString()
    {
        return "[PaywallMetaData] displayCoinsTab:" + displayCoinsTab + " displaySpinsTab:" + displaySpinsTab + " displayBundlesTab:" + displayBundlesTab;
    }
}
