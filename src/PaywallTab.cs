/// <summary>
/// Paywall tabs numbered zero to three, with Empty last.
/// </summary>
public enum PaywallTab {
	Coins,
	Spins,
	Bundles,
	Empty
}
