/*
 * Drives the UI of one paywall row, which has three layouts sharing one price label and one badge
 * sprite: coins, spins and bundles. Each Set method first disables every widget belonging to the
 * other layouts, fills its own labels, sets the price and badge, and enables its own widgets last.
 * Spins and bundles share the spinsbundles_ description background and label, so both of those
 * methods enable them while SetCoinsEntry hides them. Calling a different Set method on the same
 * entry therefore switches its layout completely.
 */
using UnityEngine;

public class PaywallEntry : MonoBehaviour {

	public UILabel priceLabel;
	public UIButton buyButton;

	public UISprite badgeSprite;

    public UILabel coins_purchaseCreditLabel;
	public UISprite coins_descriptionBG;
    public UILabel coins_discountDescriptionLabel;
    public UILabel coins_equalsLabel;
    public UISprite coins_coinSprite;
    public UILabel coins_finalPurchaseLabel;

    public UISprite spins_spinsSprite;
    public UILabel spins_purchaseCreditsLabel;
    public UILabel spins_bonusWheelSpinsLabel;

	public UISprite bundles_coinsSprite;
	public UILabel bundles_purchaseCreditLabel;
	public UILabel bundles_plusLabel;
	public UISprite bundles_spinsSprite;
	public UILabel bundles_purchaseSpinsBundleLabel;

	public UISprite spinsbundles_descriptionBG;
    public UILabel spinsbundles_discountDescriptionLabel;


    /// <summary>
    /// Coins layout: shows the purchased credits, the discount text and the final credit amount.
    /// </summary>
    public void SetCoinsEntry(int purchaseCredits, string description, int finalPurchase, float price, bool bestValue, bool mostPopular) 
    {
        spins_spinsSprite.enabled = false;
        spins_purchaseCreditsLabel.enabled = false;
        spins_bonusWheelSpinsLabel.enabled = false;

        bundles_coinsSprite.enabled = false;
        bundles_purchaseCreditLabel.enabled = false;
        bundles_plusLabel.enabled = false;
        bundles_spinsSprite.enabled = false;
        bundles_purchaseSpinsBundleLabel.enabled = false;

        spinsbundles_descriptionBG.enabled = false;
        spinsbundles_discountDescriptionLabel.enabled = false;



        coins_purchaseCreditLabel.text = StringUtils.FormatNumberToString(purchaseCredits);
        coins_discountDescriptionLabel.text = description;
        coins_finalPurchaseLabel.text = StringUtils.FormatNumberToString(finalPurchase);
        // The price always gets a literal "$" in front of the formatted number, with 2 passed as
        // the second formatting argument.
        priceLabel.text = "$" + StringUtils.FormatNumberToString(price, 2);

        // Best value takes priority over most popular: when both flags are true the badge shows
        // "best_value", and when neither is set the badge is hidden.
        if (bestValue)
        {
            badgeSprite.spriteName = "best_value";
            badgeSprite.enabled = true;
        }
        else if (mostPopular)
        {
            badgeSprite.spriteName = "most_popular";
            badgeSprite.enabled = true;
        }
        else
        {
            badgeSprite.enabled = false;
        }
        // Own widgets are enabled only after the other layouts were disabled at the top, so one
        // layout is visible when the method returns.
        coins_purchaseCreditLabel.enabled = true;
        coins_descriptionBG.enabled = true;
        coins_discountDescriptionLabel.enabled = true;
        coins_equalsLabel.enabled = true;
        coins_coinSprite.enabled = true;
        coins_finalPurchaseLabel.enabled = true;

    }
    /// <summary>
    /// Spins layout: the credit count goes to the spins label and the description to the shared
    /// spinsbundles_ label; the text of spins_bonusWheelSpinsLabel is not changed here.
    /// </summary>
    public void SetSpinsEntry(int purchaseCredits, string description, int finalPurchase, float price, bool bestValue, bool mostPopular) 
    {
        coins_purchaseCreditLabel.enabled = false;
        coins_descriptionBG.enabled = false;
        coins_discountDescriptionLabel.enabled = false;
        coins_equalsLabel.enabled = false;
        coins_coinSprite.enabled = false;
        coins_finalPurchaseLabel.enabled = false;

        bundles_coinsSprite.enabled = false;
        bundles_purchaseCreditLabel.enabled = false;
        bundles_plusLabel.enabled = false;
        bundles_spinsSprite.enabled = false;
        bundles_purchaseSpinsBundleLabel.enabled = false;





        spins_purchaseCreditsLabel.text = StringUtils.FormatNumberToString(purchaseCredits);
        spinsbundles_discountDescriptionLabel.text = description;
        priceLabel.text = "$" + StringUtils.FormatNumberToString(price, 2);

        if (bestValue)
        {
            badgeSprite.spriteName = "best_value";
            badgeSprite.enabled = true;
        }
        else if (mostPopular)
        {
            badgeSprite.spriteName = "most_popular";
            badgeSprite.enabled = true;
        }
        else
        {
            badgeSprite.enabled = false;
        }




        spins_spinsSprite.enabled = true;
        spins_purchaseCreditsLabel.enabled = true;
        spins_bonusWheelSpinsLabel.enabled = true;
        // The shared description widgets must be switched on here because SetCoinsEntry turns them
        // off.
        spinsbundles_descriptionBG.enabled = true;
        spinsbundles_discountDescriptionLabel.enabled = true;

    }

	/// <summary>
	/// Bundles layout: shows both the credit count and the spin count and reuses the shared
	/// spinsbundles_ description widgets.
	/// </summary>
	public void SetBundlesEntry(int purchaseCredits, int purchaseSpins, string description, float price, bool bestValue, bool mostPopular) 
	{
		coins_purchaseCreditLabel.enabled = false;
		coins_descriptionBG.enabled = false;
		coins_discountDescriptionLabel.enabled = false;
		coins_equalsLabel.enabled = false;
		coins_coinSprite.enabled = false;
		coins_finalPurchaseLabel.enabled = false;

		spins_spinsSprite.enabled = false;
		spins_purchaseCreditsLabel.enabled = false;
		spins_bonusWheelSpinsLabel.enabled = false;

		// Credits and spins are formatted separately into their own labels; there is no
		// final-purchase value in this layout.
		bundles_purchaseCreditLabel.text = StringUtils.FormatNumberToString(purchaseCredits);
		bundles_purchaseSpinsBundleLabel.text = StringUtils.FormatNumberToString(purchaseSpins);
		spinsbundles_discountDescriptionLabel.text = description;
		priceLabel.text = "$" + StringUtils.FormatNumberToString(price, 2);

		if (bestValue)
		{
			badgeSprite.spriteName = "best_value";
			badgeSprite.enabled = true;
		}
		else if (mostPopular)
		{
			badgeSprite.spriteName = "most_popular";
			badgeSprite.enabled = true;
		}
		else
		{
			badgeSprite.enabled = false;
		}

		bundles_coinsSprite.enabled = true;
		bundles_purchaseCreditLabel.enabled = true;
		bundles_plusLabel.enabled = true;
		bundles_spinsSprite.enabled = true;
		bundles_purchaseSpinsBundleLabel.enabled = true;
		spinsbundles_descriptionBG.enabled = true;
		spinsbundles_discountDescriptionLabel.enabled = true;

	}

}
