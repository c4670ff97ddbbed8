/// <summary>
/// The config's engineMode: 2 is the Firewolf engine, whose spin sounds play in turn and whose win
/// sounds come from its own animations.
/// </summary>
public enum SlotEngineMode {
	SPINNING			= 2
}
