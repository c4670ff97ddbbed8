/*
 * Checks what happens during and after single spins: stopping turning reels early, the big-win
 * count-up, level-up animations and popups, a wild paying its own line, and leaving for the lobby
 * mid-spin. Player.RandomSeed fixes the engine's draw, so wins and stops are exact for a given
 * seed. OneSpinShortOfTheNextLevels writes gold and xp straight into the server user and restarts
 * the run, so the client loads that state before opening Bars. Wallet checks compare against the
 * server user, as SlotTests does.
 */
using UnityEngine;
using Xunit;

public class SlotWinTests
{
	[Fact]
	public void SpinWhileTheReelsTurnStopsThemAtOnceOnTheDrawnStops()
	{
		using (GameRun game = new GameRun()) {
			GameServer.UserState user = SlotTests.Open(game, "Bars(Clone)", MachineType.Bars);
			SlotEngineNGUI slot = Object.FindObjectOfType<SlotEngineNGUI>();
			long chips = user.Chips;
			game.Send("Slot", "Spin");
			Player.RunFor(0.5f);
			// After half a second the stops are drawn; the array reference is kept so the test can
			// check that stopping reuses it.
			int[] drawn = slot.reels[0].virtualReel;

			// A Spin sent while the reels turn stops them instead of starting a new spin.
			game.Send("Slot", "Spin");
			Player.RunFor(0.1f);

			Assert.False(slot.isSpinning);
			// The reel still holds the same array, so the early stop shows the drawn stops and no
			// new ones are drawn.
			Assert.Same(drawn, slot.reels[0].virtualReel);
			foreach (ReelNGUI reel in slot.reels) {
				for (int k = 0; k < reel.tiles.Count; k++) {
					// Tiles map to the virtual reel from its end; with 20 entries, tile 0 shows
					// entry 19 and tile 1 shows entry 18.
					Assert.Equal(reel.virtualReel[reel.virtualReel.Length - 1 - k], reel.tiles[k].symbolIndex);
				}
			}
			// The wallet check waits for the server's spin result, which the early stop does not
			// skip.
			game.Until(() => !slot.waitingForSpinResults);
			Assert.Equal(chips - Mathf.RoundToInt(slot.engineExtension.GetTotalBet()) + slot.totalWin, user.Chips);
		}
	}

	[Fact]
	public void AHugeWinRunsTheBigWinCountUpAndEndsWithTheServersWallet()
	{
		using (GameRun game = new GameRun()) {
			GameServer.UserState user = SlotTests.Open(game, "Bars(Clone)", MachineType.Bars);
			SlotEngineNGUI slot = Object.FindObjectOfType<SlotEngineNGUI>();
			long chips = user.Chips;
			// The engine's Random as --seed sets it: seed 13263 draws stops that pay 51 times the bet.
			Player.RandomSeed = 13263;
			game.Send("Slot", "Spin");
			long bet = Mathf.RoundToInt(slot.engineExtension.GetTotalBet());
			string won = StringUtils.FormatNumberToString(slot.totalWin);
			// The win reaches the huge-win threshold as a multiple of the bet, and the engine
			// flags it as a huge win.
			Assert.True(slot.totalWin >= slot.hugeWinWinMultiplier * bet && slot.slotGotHugeWin);

			// The count-up shows a part of the win on its way.
			game.Until(() => slot.animationsEngine.isBigWinAnimationActive && GameRun.Label("bigWinCounterBox") is string shown && shown.Length > 0 && shown != "0" && shown != won);
			game.Until(() => !slot.animationsEngine.isBigWinAnimationActive);

			// When the animation ends, both the counter and the last-win box show the full win.
			Assert.Equal(won, GameRun.Label("bigWinCounterBox"));
			Assert.Equal(won, GameRun.Label("lastWinBox"));
			Assert.Equal(chips - bet + slot.totalWin, user.Chips);
			Assert.Equal(StringUtils.FormatNumberToString(user.Chips), GameRun.Label("coinsBox"));
		}
	}

	// Bars opened by a player with that gold, one spin short of the next app and game levels.
	private static GameServer.UserState OneSpinShortOfTheNextLevels(GameRun game, long gold)
	{
		game.LoginAsGuest();
		GameServer.UserState user = game.Server.Users[long.Parse(UserManager.Instance.currentUser.userId)];
		// Written on the server user only; the restart below makes the client load it.
		user.Gold = gold;
		// Xp values that the level-up tests reach with one spin.
		user.Xp = 995;
		user.MachineXp[101] = 1995;
		game.Restart();
		SlotTests.Open(game, "Bars(Clone)", MachineType.Bars);
		return user;
	}

	[Fact]
	public void ASpinReachingTheNextLevelsCountsUpTheGoldBonusAndShowsTheLevelUpAndUnlockPopups()
	{
		using (GameRun game = new GameRun()) {
			GameServer.UserState user = OneSpinShortOfTheNextLevels(game, 46);
			SlotEngineNGUI slot = Object.FindObjectOfType<SlotEngineNGUI>();

			game.Send("Slot", "Spin");
			// The gold count-up is caught at 5 on its way, before the popup shows.
			game.Until(() => GameRun.Label("gameLevelUpAnimationGoldBarsLabel") == "5");
			game.Until(() => GameRun.Exists("PopupLevelUp(Clone)"));
			Assert.Equal("2", GameRun.Label("gameLevelUpAnimationNewLevelLabel"));
			// Gold ends 10 above the 46 set.
			Assert.Equal(56, user.Gold);
			Assert.Equal("56", GameRun.Label("goldBox"));
			Assert.Equal("2", GameRun.Label("levelNumberTextLabel"));
			Assert.Equal("2,000", GameRun.Label("bonusLabel"));

			game.Send("PopupLevelUp(Clone)", "OnConfim");
			// Confirming the level-up popup closes it and opens the can-unlock popup.
			game.Until(() => GameRun.Exists("PopupCanUnlock(Clone)") && !GameRun.Exists("PopupLevelUp(Clone)"));
			Assert.Equal(PopupType.CanUnlock, Object.FindObjectOfType<NGUIPopup>().model.pType);
			game.Send("PopupCanUnlock(Clone)", "OnConfim");
			// After both popups are confirmed, spinning is allowed again.
			game.Until(() => !slot.IsSpinBlocked());
		}
	}

	[Fact]
	public void ALevelUpStoppedEarlyEndsAndTheLevelUpPopupFollows()
	{
		using (GameRun game = new GameRun()) {
			OneSpinShortOfTheNextLevels(game, 100);
			SlotEngineNGUI slot = Object.FindObjectOfType<SlotEngineNGUI>();

			game.Send("Slot", "Spin");
			game.Until(() => GameRun.Label("gameLevelUpAnimationNewLevelLabel") == "2");
			// Stopping the animation once the new level shows must still lead to the level-up
			// popup.
			game.Send("Slot", "StopGameLevelUpAnimation");
			game.Until(() => GameRun.Exists("PopupLevelUp(Clone)"));
			game.Send("PopupLevelUp(Clone)", "OnConfim");
			game.Until(() => !slot.IsSpinBlocked());
		}
	}

	[Fact]
	public void AWildThatIsNotTheFirstSymbolPaysItsOwnLines()
	{
		// The extra gold lets the guest pay to unlock HitItBig.
		using (GameRun game = new GameRun("--gold", "500")) {
			game.LoginAsGuest();
			LobbyElement tile = Player.ActiveComponents<LobbyElement>().Find(e => e.machineType == MachineType.HitItBig);
			game.Send("HitItBig(Clone)", "ClickButton");
			game.Until(() => !tile.isLocked);
			game.Send("HitItBig(Clone)", "ClickButton");
			game.Until(() => Caching.IsVersionCached(BundleManager.Instance.bundlesReferences[MachineType.HitItBig], BundleManager.Instance.GetBundleVersion()));
			// Three clicks are needed on a locked machine: unlock, download, then open.
			game.Send("HitItBig(Clone)", "ClickButton");
			game.Until(() => GameRun.Label("coinsBox") != null);
			SlotEngineNGUI slot = Object.FindObjectOfType<SlotEngineNGUI>();
			GameServer.UserState user = game.Server.Users[long.Parse(UserManager.Instance.currentUser.userId)];
			long chips = user.Chips;

			// Hit It Big's wild is its last symbol. Seed 31 draws two wilds and a 5 on line 1: the two wilds pay
			// 10 line bets, more than three 5s; with the 2s of line 5 and the 5s of line 7, 35 line bets.
			Player.RandomSeed = 31;
			game.Send("Slot", "Spin");
			// The wild here is symbol 7, not symbol 0.
			Assert.Equal(7, slot.wildSymbolIndex);
			Assert.Contains(slot.winningLines, l => l.lineIndex == 1 && l.symbolIndex == slot.wildSymbolIndex && l.symbolCounter == 2);
			Assert.Equal(35, slot.totalWin);
			game.Until(() => !slot.isSpinning && !slot.waitingForSpinResults);
			// The total bet is 9 and the win 35.
			Assert.Equal(chips - 9 + 35, user.Chips);
		}
	}

	[Fact]
	public void BackToLobbyWhileTheReelsTurnLeavesOnceTheSpinIsOver()
	{
		using (GameRun game = new GameRun()) {
			GameServer.UserState user = SlotTests.Open(game, "Bars(Clone)", MachineType.Bars);
			SlotEngineNGUI slot = Object.FindObjectOfType<SlotEngineNGUI>();
			// The wallet expected once the bet is taken, before the spin starts.
			long chips = user.Chips - Mathf.RoundToInt(slot.engineExtension.GetTotalBet());
			game.Send("Slot", "Spin");
			game.Send("Slot", "BackToLobby");
			// BackToLobby does not leave at once; the reels still turn.
			Assert.True(slot.isSpinning);

			game.Until(() => GameRun.Exists("LobbySceneController"));
			game.Until(() => GameRun.Label("coinsLabel") == StringUtils.FormatNumberToString(user.Chips));
			// The lobby's coins label shows the server wallet, which includes this spin's win.
			Assert.Equal(chips + slot.totalWin, user.Chips);
		}
	}
}
