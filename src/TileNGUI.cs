using UnityEngine;

/// <summary>
/// One symbol place of a reel. It shows its symbol's idle sprite and plays a win animation through its
/// sprite animator: the symbol's own frames, or the flicker, glow or shine frames the animations hand it.
/// </summary>
public class TileNGUI : MonoBehaviour {
	public int symbolIndex;
	public UISprite borderSprite;
	public UI2DSprite mainSprite;
	public UI2DSpriteAnimation spritesheetAnimator;
	public Sprite idleSprite;
	public Sprite[] flickerSpriteFrame;
	public Sprite[] glowSpriteFrames;
	public Sprite[] shineSpriteFrames;

	private SymbolNGUI symbol;

	public void SetSymbol(int index, SymbolNGUI newSymbol) {
		symbolIndex = index;
		symbol = newSymbol;
		idleSprite = symbol.idleSprite[0];
		mainSprite.sprite2D = idleSprite;
		spritesheetAnimator.frames = symbol.animationSprite[0];
	}

	/// <summary>
	/// With playAnimatorFrames the frames already given to the animator play (the scatter's
	/// alternative frames); otherwise the override, or the symbol's win animation when it is Null.
	/// </summary>
	public void StartAnimationManager(bool playAnimatorFrames, WinAnimation overrideAnimation = WinAnimation.Null) {
		if (!playAnimatorFrames) {
			switch (overrideAnimation != WinAnimation.Null ? overrideAnimation : symbol.winAnimation) {
				case WinAnimation.Flicker:
					spritesheetAnimator.frames = flickerSpriteFrame;
					break;
				case WinAnimation.Glow:
					spritesheetAnimator.frames = glowSpriteFrames;
					break;
				case WinAnimation.Shine:
					spritesheetAnimator.frames = shineSpriteFrames;
					break;
				default:
					spritesheetAnimator.frames = symbol.animationSprite[0];
					break;
			}
		}
		spritesheetAnimator.ResetToBeginning();
		spritesheetAnimator.Play();
	}

	public void StopAnimationCoroutine() {
		spritesheetAnimator.Pause();
		mainSprite.sprite2D = idleSprite;
	}
}
