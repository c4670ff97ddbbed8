/// <summary>
/// The server's WheelItemsType and WheelType numbers of the slot bonus wheels.
/// </summary>
public enum WheelSubType {
	Regular				= 1,
	Small				= 2,
	Big					= 3,
	Multiplier			= 4
}
