/// <summary>
/// Sound for each symbol count in SymbolNGUI; unset array slots hold Default, zero.
/// </summary>
public enum SymbolWinSoundType {
	Default				= 0,
	Win					= 1
}
