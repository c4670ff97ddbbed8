/// <summary>
/// Promotion kinds with explicit ints from zero to three, with None at zero.
/// </summary>
public enum PromotionType {
	None		 	= 0,
	Info			= 1,
	SaleDirect		= 2,
	SalePaywall		= 3
}
