/// <summary>
/// Slideshow states where Waiting is zero and FadeIn, FadeOut and Cover follow as one to three.
/// </summary>
public enum LobbyElementSlideshowState {
	Waiting	= 0,
	FadeIn,
	FadeOut,
	Cover
}
