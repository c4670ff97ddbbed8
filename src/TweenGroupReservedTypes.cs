/// <summary>
/// Tween groups added to a play tween's step count to park it on a group that no tween uses.
/// </summary>
public enum TweenGroupReservedTypes {
	Unlock				= 100
}
