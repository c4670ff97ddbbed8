/*
 * Holds one purchasable paywall package: its ID, price, best-value and most-popular flags, a
 * discount text, and two Wallets, one for the purchase credit and one for the final purchase
 * credit.
 */
using System;

public class Package {
    public bool bestValue;
    public string discountDescription;
    public Wallet finalpurchaseCredit;
    public string packageID;
    public bool mostPopular;
    public float price;
    public Wallet purchaseCredit;

    public Package(JSONObject data) {
        bestValue = data["BestValue"].b;
        discountDescription = data["DiscountDescription"].str;
        packageID = data["ID"].originalNumber;
        mostPopular = data["MostPopular"].b;
        price = data["Price"].f;
        finalpurchaseCredit = new Wallet(data["FinalPurchaseCredit"]);
        purchaseCredit = new Wallet(data["PurchaseCredit"]);
    }

    /// <summary>
    /// The trailing newline lets packages printed one after another each end their own line.
    /// </summary>
    public override string ToString() {
        return "bestValue: " + bestValue + " discountDescription: " + discountDescription + " finalpurchaseCredit: " + finalpurchaseCredit +
            "ID: " + packageID + " mostPopular: " + mostPopular + " price: " + price + "purchaseCredit: " + purchaseCredit + Environment.NewLine;
    }
}
