/// <summary>
/// The Status of a server reply. Success is 1, so a result left at zero by a failed parse is no success.
/// </summary>
public enum StatusEnum {
	Success				= 1,
	NotEnoughGold		= 2
}
