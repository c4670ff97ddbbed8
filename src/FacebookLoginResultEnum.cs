/// <summary>
/// Names a login result; SUCCESS, worth 1, is its only member.
/// </summary>
public enum FacebookLoginResultEnum {
	SUCCESS				= 1
}
