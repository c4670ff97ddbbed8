/// <summary>
/// Declares no members, so a variable of it holds zero unless cast.
/// </summary>
public enum SlotWheelType {
}
