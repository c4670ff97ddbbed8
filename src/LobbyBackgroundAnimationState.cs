/// <summary>
/// Two lobby background fade states, with FadeIn as zero and FadeOut as one.
/// </summary>
public enum LobbyBackgroundAnimationState {
	FadeIn	= 0,
	FadeOut = 1
}
