/*
 * Checks the game's engine pieces without a running server. It covers parsing of level and user
 * replies, and a loading animation stepping through its tween groups as frames and seconds pass.
 * Player keeps static state, and the assembly attribute turns off parallel test runs so tests
 * don't share it.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class EngineTests
{
	/// <summary>
	/// xUnit builds a new instance for each Fact, so every test starts from a reset Player with an
	/// empty temporary data folder of its own.
	/// </summary>
	public EngineTests()
	{
		Player.Reset();
		Player.DataFolder = System.IO.Directory.CreateTempSubdirectory("game-tests").FullName;
	}

	[Fact]
	public void LevelsReplyIsParsedByLevelNumber()
	{
		// The two levels are keyed by Number. Level 2's UpToXP of 1500 is read as toXP, and its
		// BetSteps string "1,5,10" is split on commas into floats.
		Levels levels = new Levels("{\"Status\":1,\"Error\":null,\"Data\":{\"Levels\":[{\"Name\":\"One\",\"FromXP\":0,\"UpToXP\":500,\"Number\":1,\"WheelMultiplier\":1,\"BetSteps\":\"1,5\"},{\"Name\":\"Two\",\"FromXP\":500,\"UpToXP\":1500,\"Number\":2,\"WheelMultiplier\":1.5,\"BetSteps\":\"1,5,10\"}]}}");

		Assert.Equal(2, levels.levelsDictionary.Count);
		Assert.Equal(1500, levels.levelsDictionary[2].toXP);
		Assert.Equal(new float[] { 1, 5, 10 }, levels.levelsDictionary[2].betSteps);
	}

	[Fact]
	public void FractionalBetStepsReadTheSameOnACommaDecimalDevice()
	{
		System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CurrentCulture;
		// de-DE uses the comma as its decimal separator, so a culture-dependent parse would
		// misread "0.5". The test expects 0.5, 1 and 2.5 anyway.
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
		try {
			Levels levels = new Levels("{\"Status\":1,\"Error\":null,\"Data\":{\"Levels\":[{\"Name\":\"One\",\"FromXP\":0,\"UpToXP\":500,\"Number\":1,\"WheelMultiplier\":1,\"BetSteps\":\"0.5,1,2.5\"}]}}");

			Assert.Equal(new float[] { 0.5f, 1, 2.5f }, levels.levelsDictionary[1].betSteps);
		} finally {
			// The culture is restored in finally so later tests don't run under de-DE, even after
			// a failed assert.
			System.Globalization.CultureInfo.CurrentCulture = culture;
		}
	}

	[Fact]
	public void APlayingUserReplyWithoutPaywallMetaDataIsReadWithTheStoreTabsHidden()
	{
		// The reply has no PaywallMetaData entry, yet the user is still valid and the coins tab
		// reads as hidden.
		PlayingUser user = new PlayingUser("{\"Status\":1,\"Error\":null,\"Data\":{\"Avatar\":{\"ImageURL\":null,\"UserId\":1,\"Name\":\"A\",\"IsFBUser\":false},\"Wallet\":{\"Chips\":5,\"Gold\":1,\"Spins\":0},\"UserAppProgressData\":{\"LevelNumber\":1,\"LevelProgressPercent\":0},\"WelcomeBonusChips\":0,\"AdsDetails\":{\"AdsTimings\":[],\"AdConfigBehaviours\":[]},\"Alerts\":[]}}");

		Assert.True(user.IsValid());
		Assert.Equal(5, user.wallet.chips);
		Assert.False(user.paywallMetaData.displayCoinsTab);
	}

	[Fact]
	public void LoadingAnimationStepsFollowTheirTweensAcrossFrames()
	{
		LoadingAnimationController loading = null;
		// The builder runs when LoadLevel(0) loads scene 0, and it sets up the controller before
		// its first frame.
		Player.RegisterScene(0, "Loading", delegate {
			loading = new GameObject("Loading").AddComponent<LoadingAnimationController>();
			loading.visibleByDefault = true; // the loop runs while the container shows
			// Two tween groups, 1 and 2, of one second each. They stay disabled until the
			// controller plays its current step.
			for (int group = 1; group <= 2; group++) {
				TweenAlpha step = loading.playTween.gameObject.AddComponent<TweenAlpha>();
				step.tweenGroup = group;
				step.duration = 1f;
				step.enabled = false;
			}
			// AnimationStepFinished is called each time a group finishes, which is what moves
			// currentAnimationStep on.
			loading.playTween.onFinished = new List<EventDelegate> { new EventDelegate(loading, "AnimationStepFinished") };
		});
		Application.LoadLevel(0);
		Player.Frame();
		Assert.Equal(1, loading.currentAnimationStep);

		// 1.2 s passes group 1's 1 s, so step 2 plays. Another second ends group 2 at 2.2 s, and
		// the loop wraps back to step 1.
		Player.RunFor(1.2f);
		Assert.Equal(2, loading.currentAnimationStep);
		Player.RunFor(1f);
		Assert.Equal(1, loading.currentAnimationStep);
	}
}
