/*
 * Drives whole game runs end to end. Each test starts a GameRun with seed 7 and mostly logs in as
 * a guest. It sends messages to named scene objects as UI presses would, then waits with Until for
 * a label or state. Asserts check the UI and the server's record of the user's chips. The using
 * block stops the server when each test ends.
 */
using System.Threading;
using UnityEngine;
using Xunit;

public class LobbyTests
{
	[Fact]
	public void TheWheelPaysEachDrawAndWithNoSpinsLeftOpensTheStoreOnTheSpinsTab()
	{
		using (GameRun game = new GameRun()) {
			game.LoginAsGuest();
			LobbySceneController lobby = Object.FindObjectOfType<LobbySceneController>();
			game.Send("LobbySceneController", "ToggleWheelContainer");
			// Spinning only starts once the wheel's opening tween has finished.
			game.Until(() => !lobby.initialSpinTweener.enabled);
			// seed 7: the server draws 5,000, then 10,000 (a big win), 1,500 and 2,000, times level 1's x1
			foreach (string coins in new[] { "55,000", "65,000", "66,500", "68,500" }) {
				// Each label is the previous balance plus the draw: 50,000 + 5,000 = 55,000, then
				// +10,000 = 65,000, +1,500 = 66,500 and +2,000 = 68,500.
				game.Send("LobbySceneController", "SpinWheel");
				Thread.Sleep(150); // the steady turn lasts at least wheelSpinMinDurationInMillis of real time
				game.Until(() => GameRun.Label("coinsLabel") == coins);
			}

			Assert.Equal(68500, game.Server.Users[long.Parse(UserManager.Instance.currentUser.userId)].Chips);
			// The big-hit count-up holds the 10,000 draw.
			Assert.Equal("10,000", lobby.wheelBigHitCountupLabel.text);
			Assert.Equal("0", GameRun.Label("spinsLeftAmountLabel"));
			Assert.True(lobby.nextFreeSpinTimerLabel.enabled);
			// With no spins left, the timer shows time to the next free spin, just under three
			// minutes.
			Assert.StartsWith("02:5", lobby.nextFreeSpinTimerLabel.text);

			// A spin with none left opens the store with the spins tab selected, as the sprite
			// name shows.
			game.Send("LobbySceneController", "SpinWheel");

			Assert.Equal("spins_tab_on", Object.FindObjectOfType<PaywallController>().spinsBtnSprite.normalSprite);
		}
	}

	[Fact]
	public void AWatchedVideoCollectsTheRewardAndClosingTheWheelShowsAnInterstitial()
	{
		using (GameRun game = new GameRun()) {
			game.LoginAsGuest();
			// Ads shown earlier are cleared, so only this test's ads are checked.
			AdNetwork.Shown.Clear();
			game.Send("LobbySceneController", "OpenPaywallPopup");
			game.Send("PopupPaywall(Clone)", "GetFreeCoinsButtonPressed");
			// The video reward raises 50,000 to 50,500.
			game.Until(() => GameRun.Label("coinsLabel") == "50,500");
			LobbySceneController lobby = Object.FindObjectOfType<LobbySceneController>();
			game.Send("LobbySceneController", "ToggleWheelContainer");
			game.Until(() => !lobby.initialSpinTweener.enabled);
			// A second toggle closes the wheel, and closing it is what shows the interstitial.
			game.Send("LobbySceneController", "ToggleWheelContainer");
			game.Until(() => AdNetwork.Shown.Contains("interstitial:3"));

			Assert.Equal(50500, game.Server.Users[long.Parse(UserManager.Instance.currentUser.userId)].Chips);
			Assert.Contains("rewarded", AdNetwork.Shown);
		}
	}

	[Fact]
	public void TheSettingsMusicSwitchFadesTheLobbyMusicOut()
	{
		using (GameRun game = new GameRun()) {
			game.LoginAsGuest();
			LobbySceneController lobby = Object.FindObjectOfType<LobbySceneController>();
			AudioSource music = lobby.lobbyBackgroundMusicSource;
			// The test waits for normal volume first so that the drop to zero comes from the
			// switch.
			game.Until(() => music.isPlaying && music.volume == lobby.backgroundMusicVolumeNormal);
			game.Send("LobbySceneController", "ShowSettingsPopup");
			game.Send("ProfileSettingsManager", "ToggleMusic");
			game.Until(() => music.volume == 0f);

			Assert.True(GameRun.Exists("PopupProfileSettings(Clone)"));
			Assert.False(ProfileSettingsManager.MusicActive);
		}
	}

	[Fact]
	public void DeepLinksAndPromotionTilesOpenTheirStoreTabOrStartThePurchase()
	{
		using (GameRun game = new GameRun()) {
			game.LoginAsGuest();
			// A product the store doesn't have: the handler's exception is logged and the game runs on.
			game.Send("SwrveComponent", "PressCustomButton", "direct/999");
			// This deep link opens the store on the spins tab.
			game.Send("SwrveComponent", "PressCustomButton", "paywall/spins");

			Assert.Equal("spins_tab_on", Object.FindObjectOfType<PaywallController>().spinsBtnSprite.normalSprite);

			PaywallManager.Instance.HidePaywallPopup();
			// The test waits until the store is gone so the tile press opens it fresh.
			game.Until(() => Object.FindObjectOfType<PaywallController>() == null);
			game.Send("PromotionSalePaywall(Clone)", "ClickButton");

			Assert.Equal("$4.99", GameRun.Label("priceLabel"));

			PaywallManager.Instance.HidePaywallPopup();
			// The next purchase succeeds, and the direct tile starts it without the store: the
			// balance ends at 90,000.
			Unibill.Unibiller.PayNextPurchase();
			game.Send("PromotionSaleDirect(Clone)", "ClickButton");
			game.Until(() => GameRun.Label("coinsLabel") == "90,000");

			Assert.Equal(90000, game.Server.Users[long.Parse(UserManager.Instance.currentUser.userId)].Chips);
		}
	}

	[Fact]
	public void TheSlotLoaderStartsIdleExpiredTilesGoAndAnUnknownMachineIsNotFound()
	{
		using (GameRun game = new GameRun()) {
			game.LoginAsGuest();
			LobbySceneController lobby = Object.FindObjectOfType<LobbySceneController>();
			UICenterOnChild center = lobby.lobbyElementsWrapper.GetComponent<UICenterOnChild>();
			// Removals are only checked once the lobby has centered on a tile.
			game.Until(() => center.centeredObject != null);
			// Hidden without animation at its start, the slot loader runs no loop.
			Assert.False(lobby.slotLoadingAnimationController.isAnimationActive);

			// An expired tile goes and the lobby centers on the one in its place, or before it when it was last.
			LobbyDepthManager depth = lobby.lobbyDepthManager;
			// After index 4 is removed, this element moves into its place and is expected to be
			// centered.
			LobbyElement next = depth.lobbyElements[5];
			lobby.RemoveLobbyElement(depth.lobbyElements[4].gameObject);
			Assert.Same(next.gameObject, center.centeredObject);
			LobbyElement beforeLast = depth.lobbyElements[depth.lobbyElements.Count - 2];
			lobby.RemoveLobbyElement(depth.lobbyElements[depth.lobbyElements.Count - 1].gameObject);
			Assert.Same(beforeLast.gameObject, center.centeredObject);
			// Two removals leave 7, so the lobby started with 9 tiles.
			Assert.Equal(7, depth.lobbyElements.Count);

			// A machine type the server did not send is logged and not found.
			Assert.Null(SlotSelectionController.Instance.slotSettings.SlotMachineForMachineType(MachineType.Mozart));
			// Unlocking a machine type that isn't there must not throw.
			SlotSelectionController.Instance.slotSettings.UnlockSlotMachine(MachineType.Mozart);
		}
	}

	[Fact]
	public void TheThirdSessionAsksForARatingOnceAndALongStayInTheBackgroundRestartsAtTheLogin()
	{
		using (GameRun game = new GameRun()) {
			// The session count is set before login so this login counts as the third session.
			PlayerPrefs.SetInt("CurrentUserSessionNumber", 3);
			game.Until(() => GameRun.Exists("UserSelectionController"));
			game.Send("UserSelectionController", "DidSelectGuestUser");
			// The rate popup comes after the welcome bonus's, and holds the coins' count-up.
			game.Until(() => GameRun.Exists("PopupWelcomeBonus(Clone)"));
			game.Send("PopupWelcomeBonus(Clone)", "OnConfim");
			game.Until(() => GameRun.Exists("PopupRateApp(Clone)"));
			Object.FindObjectOfType<NGUIPopup>().OnConfim();

			// 0.01 minutes is 0.6 s, shorter than the 1 s pause, so resuming sends the game back
			// to the login and LoginAsGuest runs again.
			Object.FindObjectOfType<ApplicationBackgroundManager>().forcedRebootTimeInMinutes = 0.01f;
			Player.Pause(true);
			Thread.Sleep(1000);
			Player.Pause(false);
			game.LoginAsGuest();
			game.Until(() => UserManager.Instance.alertHelper.acceptedAlertDelegates.Count > 0);

			// The second login doesn't bring the rate popup back.
			Assert.False(GameRun.Exists("PopupRateApp(Clone)"));
		}
	}
}
