/// <summary>
/// Four door corners, implicitly numbered zero to three in declared order.
/// </summary>
public enum DoorPosition {
	TopLeft,
	TopRight,
	BottomLeft,
	BottomRight
}
