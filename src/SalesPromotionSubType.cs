/// <summary>
/// The server's SubTypeID of a sale promotion; the numbers mirror PromotionType.SaleDirect and SalePaywall.
/// </summary>
public enum SalesPromotionSubType {
	DIRECT_IAP			= 2,
	PAYWALL				= 3
}
