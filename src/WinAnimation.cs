/// <summary>
/// Null, zero, makes TileNGUI fall back to the symbol's own win animation.
/// </summary>
public enum WinAnimation {
	Null				= 0,
	Spritesheet			= 1,
	Flicker				= 2,
	Glow				= 3,
	Shine				= 4
}
