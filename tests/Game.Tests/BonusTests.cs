using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class BonusTests
{
	[Fact]
	public void ScattersStartFreeSpinsThatCostNoBetAndTheServerHearsTheirMultipliedTotal()
	{
		using (GameRun game = new GameRun()) {
			GameServer.UserState user = Open(game, "Bars(Clone)", MachineType.Bars);
			SlotEngineNGUI slot = Object.FindObjectOfType<SlotEngineNGUI>();
			SpinUntil(game, user, slot, () => slot.slotGotScatter);
			long chips = user.Chips, xp = user.Xp;
			string bet = GameRun.Label("betBox");

			game.Until(() => GameRun.Label("freeSpinsWelcomeLabel") == slot.freeSpinsAmountGranted.ToString());
			game.Send("Slot", "StartFreeSpinsTap");
			game.Until(() => GameRun.Label("freeSpinsMultipliedWinPopup_TotalWinLabel") != null, 300);

			Assert.Equal("2", GameRun.Label("freeSpinsMultipliedWinPopup_TotalMultiplierLabel"));
			Assert.Equal(StringUtils.FormatNumberToString(slot.freeSpinsCoins / 2), GameRun.Label("freeSpinsMultipliedWinPopup_SlotWinLabel"));
			Assert.Equal(StringUtils.FormatNumberToString(slot.freeSpinsCoins), GameRun.Label("freeSpinsMultipliedWinPopup_TotalWinLabel"));
			Assert.Equal(chips + slot.freeSpinsCoins, user.Chips);
			Assert.Equal(xp, user.Xp);
			game.Until(() => !slot.freeSpinsModeActive && !slot.IsSpinBlocked());
			Assert.Equal(bet, GameRun.Label("betBox"));
		}
	}

	[Fact]
	public void AWinningLinesTrailRunsOverTheTilesOfItsSymbols()
	{
		using (GameRun game = new GameRun()) {
			GameServer.UserState user = Open(game, "Bars(Clone)", MachineType.Bars);
			SlotEngineNGUI slot = Object.FindObjectOfType<SlotEngineNGUI>();
			SpinUntil(game, user, slot, () => slot.winningLines.Count > 0);
			int line = slot.winningLines[0].lineIndex;
			Transform trail = slot.animationsEngine.linesGameObject[line].transform;
			Vector3[] tiles = new Vector3[slot.reels.Length];
			for (int r = 0; r < tiles.Length; r++) {
				tiles[r] = slot.reels[r].tiles[slot.linesRules[line][r] + 1].transform.position;
			}
			List<Vector3> positions = new List<Vector3>();
			game.Until(() => { positions.Add(trail.position); return positions.Count == 20; });

			Assert.True(trail.gameObject.activeInHierarchy);
			Assert.Equal(tiles[0].y, positions[0].y, 3);
			Assert.Equal(tiles[4].y, positions[19].y, 3);
			Assert.True(positions[19].x > tiles[4].x);
			// Between two reels the trail runs straight from one line tile to the next.
			foreach (Vector3 p in positions) {
				for (int r = 0; r < 4; r++) {
					if (p.x >= tiles[r].x && p.x <= tiles[r + 1].x) {
						Assert.Equal(tiles[r].y + (tiles[r + 1].y - tiles[r].y) * (p.x - tiles[r].x) / (tiles[r + 1].x - tiles[r].x), p.y, 3);
					}
				}
			}
		}
	}

	[Fact]
	public void AFirewolfWinWithScattersShowsItsScattersOnItsOwnLayoutUntilTheFreeSpinsStopIt()
	{
		using (GameRun game = new GameRun()) {
			game.LoginAsGuest();
			LobbyElement tile = Player.ActiveComponents<LobbyElement>().Find(e => e.machineType == MachineType.FireWolf);
			game.Send("FireWolf(Clone)", "ClickButton");
			game.Until(() => !tile.isLocked);
			game.Send("FireWolf(Clone)", "ClickButton");
			game.Until(() => GameRun.Label("coinsBox") != null);
			SlotEngineNGUI slot = Object.FindObjectOfType<SlotEngineNGUI>();

			// Seed 111 draws scatters and two winning symbols: the scatters, the symbols together, then each in
			// turn show before the free spins begin, 8 s on, and the scatters again.
			slot.slotMachineSettings.slotConfig.freeSpinsEventDelayTime = 8;
			Player.RandomSeed = 111;
			game.Send("Slot", "Spin");
			Assert.True(slot.slotGotScatter);
			game.Until(() => slot.freeSpinsModeActive, 60);
			// The free spins' start stopped that display: no tile plays while the first free spin is due.
			Assert.False(Player.RunUntil(() => slot.reels.Any(r => r.tiles.Any(t => t.spritesheetAnimator.isPlaying)), 2));
		}
	}

	[Fact]
	public void EachKingGameOnRoyalReelsPaysTheDoorsDrawnForItsOwnLinesOfKings()
	{
		using (GameRun game = new GameRun()) {
			GameServer.UserState user = Open(game, "RoyalReels(Clone)", MachineType.RoyalReels);
			SlotEngineNGUI slot = Object.FindObjectOfType<SlotEngineNGUI>();
			long bet = Mathf.RoundToInt(slot.engineExtension.GetTotalBet());
			// A seed whose spin gives two lines of kings, each drawing the doors x1, x2, x3, then one with one such line.
			foreach ((int seed, int[] doors) in new[] { (18, new[] { 2, 4, 6 }), (10, new[] { 1, 2, 3 }) }) {
				game.Until(() => !slot.IsSpinBlocked());
				long chips = user.Chips;
				Player.RandomSeed = seed;
				game.Send("Slot", "Spin");
				game.Until(() => slot.animationsEngine.isBonusGameActive, 60);
				game.Until(() => !slot.animationsEngine.isBonusGameActive, 60);

				Assert.Equal(doors, slot.royalReelsBonusGameMultipliers);
				Assert.True(slot.totalWin >= (doors[0] + doors[1] + doors[2]) * bet);
				Assert.Equal(chips - bet + slot.totalWin, user.Chips);
				game.Until(() => GameRun.Label("lastWinBox") == StringUtils.FormatNumberToString(slot.totalWin));
			}
		}
	}

	[Fact]
	public void Fever7sWheelsStopOnTheItemsTheServerDrewAndThePopupShowsTheirWin()
	{
		using (GameRun game = new GameRun()) {
			GameServer.UserState user = Open(game, "Fever7s(Clone)", MachineType.Fever7s);
			SlotEngineNGUI slot = Object.FindObjectOfType<SlotEngineNGUI>();
			SlotBonusTripleWheelController wheels = (SlotBonusTripleWheelController)slot.UIEngine.slotBonusWheels;
			// Each spin at another bet than the one before it, so the wheel is won at a bet the server last heard for another spin.
			long chips = SpinUntil(game, user, slot, () => slot.slotGotBonusWheelGame, () => game.Send("Slot", slot.betStepsIndex == 0 ? "BetUp" : "BetDown"));

			game.Until(() => wheels.fullScreenButton.gameObject.activeSelf, 60);
			long bet = Mathf.RoundToInt(slot.engineExtension.GetTotalBet());
			Assert.Equal(StringUtils.FormatNumberToString(chips - bet), GameRun.Label("coinsBox"));
			game.Send("slotBonusWheels", "FullScreenButtonPressed");
			// A line given a new result while it counts goes on to that result alone: the total shows once each
			// line shows its own.
			BonusWheelWinPopupController popup = wheels.winPopup;
			game.Until(() => popup.resultLines[0].text != "" && popup.resultLines[0].text != StringUtils.FormatNumberToString(popup.results[0], 0), 60);
			popup.results[0] += 5;
			popup.UpdateWheelLabel(0, false);
			game.Until(() => GameRun.Label("totalWinLabel") == StringUtils.FormatNumberToString(wheels.totalWin, 0), 60);
			for (int i = 0; i < 3; i++) {
				Assert.Equal((popup.multiplierResult[i] ? "X" : "") + StringUtils.FormatNumberToString(popup.results[i], 0), popup.resultLines[i].text);
			}
			game.Until(() => !slot.IsSpinBlocked(), 60);
			// Opened again once the game is over, the popup counts its lines to the same results and closes itself.
			game.Send("wheelWinPopup", "ToggleWheelPopup");
			game.Until(() => popup.isVisible);
			game.Until(() => !popup.isVisible);

			for (int i = 0; i < 3; i++) {
				SlotWheelItem item = wheels.wheelsResults[i];
				float slotAngle = wheels.wheels[i].wheelLabelContainers[item.order - 1].transform.localEulerAngles.z;
				Assert.Equal(0f, (wheels.wheels[i].wheel.transform.localEulerAngles.z + slotAngle) % 360f, 1);
			}
			Assert.Equal(chips - bet + slot.totalWin + (long)wheels.totalWin, user.Chips);
			game.Until(() => GameRun.Label("coinsBox") == StringUtils.FormatNumberToString(user.Chips));
		}
	}

	[Fact]
	public void ASingleWheelStopsOnTheItemTheServerDrewAndItsPopupShowsTheWin()
	{
		using (GameRun game = new GameRun()) {
			GameServer.UserState user = Open(game, "Carmen(Clone)", MachineType.Carmen);
			SlotEngineNGUI slot = Object.FindObjectOfType<SlotEngineNGUI>();
			SlotBonusSingleWheelController wheel = (SlotBonusSingleWheelController)slot.UIEngine.slotBonusWheels;
			// A seed whose spins reach the wheel, with a line win, before any free spins.
			Player.RandomSeed = 4;
			long chips = SpinUntil(game, user, slot, () => slot.slotGotBonusWheelGame);
			long bet = Mathf.RoundToInt(slot.engineExtension.GetTotalBet());

			game.Until(() => wheel.fullScreenButton.gameObject.activeSelf, 60);
			// Each slot holds what its item pays at the spin's bet, the item of 1.5 bets too.
			foreach (SlotWheelItem slotItem in wheel.configuration.wheelItemsLists[0].wheelItems) {
				Assert.Equal((long)Mathf.Round(slotItem.amount * bet), slotItem.multipliedAmount);
			}
			game.Send("slotBonusWheels", "FullScreenButtonPressed");
			// Once the wheel stops, its popup is due; asked to open at once in the meantime, it opens once.
			game.Until(() => !wheel.spinSprite.gameObject.activeSelf && wheel.wheelsAnimationTimers[0] <= 0, 60);
			game.Send("slotBonusWheels", "OpenWinPopup", "false");
			UITweener opening = wheel.winPopupPlayTween.tweenTarget.GetComponents<UITweener>().First(t => t.tweenGroup == wheel.openWinPopupTweenGroup);
			int opens = 0;
			bool playing = false;
			Player.RunUntil(() => { opens += opening.enabled && !playing ? 1 : 0; playing = opening.enabled; return false; }, 2);
			Assert.Equal(1, opens);
			game.Until(() => GameRun.Label("winLabel") == StringUtils.FormatNumberToString(wheel.totalWin, 0), 60);
			game.Until(() => !slot.IsSpinBlocked(), 60);

			SlotWheelItem item = wheel.wheelsResults[0];
			float slotAngle = wheel.wheels[0].wheelLabelContainers[item.order - 1].transform.localEulerAngles.z;
			Assert.Equal(0f, (wheel.wheels[0].wheel.transform.localEulerAngles.z + slotAngle) % 360f, 1);
			Assert.Equal(item.amount * bet, wheel.totalWin);
			Assert.Equal(chips - bet + slot.totalWin + (long)wheel.totalWin, user.Chips);
			game.Until(() => GameRun.Label("coinsBox") == StringUtils.FormatNumberToString(user.Chips));
		}
	}

	// Spins at the first bet (or as beforeSpin sets it) until the spin's outcome shows what the test waits for;
	// gives the server's coins before that spin.
	private static long SpinUntil(GameRun game, GameServer.UserState user, SlotEngineNGUI slot, System.Func<bool> outcome, System.Action beforeSpin = null)
	{
		long chips = user.Chips;
		for (int i = 0; i < 200 && !outcome(); i++) {
			// Free spins won on the way play by themselves.
			game.Until(() => !slot.IsSpinBlocked() && !slot.freeSpinsModeActive, 600);
			chips = user.Chips;
			beforeSpin?.Invoke();
			game.Send("Slot", "Spin");
			game.Until(() => !slot.isSpinning && !slot.waitingForSpinResults);
		}
		Assert.True(outcome());
		return chips;
	}

	private static GameServer.UserState Open(GameRun game, string tile, MachineType machine)
	{
		game.LoginAsGuest();
		string bundle = BundleManager.Instance.bundlesReferences[machine];
		game.Send(tile, "ClickButton");
		game.Until(() => Caching.IsVersionCached(bundle, BundleManager.Instance.GetBundleVersion()));
		game.Send(tile, "ClickButton");
		game.Until(() => GameRun.Label("coinsBox") != null);
		return game.Server.Users[long.Parse(UserManager.Instance.currentUser.userId)];
	}
}
