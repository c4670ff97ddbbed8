/*
 * Drives a full game run from the lobby into slot machines and checks each spin against the
 * GameServer's UserState. Each test logs in as a guest and clicks a machine tile twice: the first
 * click downloads and caches the bundle, the second opens the machine. It then sends UI messages
 * to scene objects by name and waits with Until for scene, label or wallet state. Every wallet
 * check uses one rule: chips after equal chips before, less the rounded total bet, plus totalWin.
 * Open wraps the login-and-open steps and returns the live server user, and SlotWinTests reuses
 * it.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SlotTests
{
	[Fact]
	public void AClassicMachineOpensAndASpinMovesTheWalletByWonLessBet()
	{
		using (GameRun game = new GameRun()) {
			game.LoginAsGuest();
			// The bundle key is read before the click so that the wait below can poll the cache
			// for exactly this machine's bundle at the manager's current version.
			string bundle = BundleManager.Instance.bundlesReferences[MachineType.Bars];
			game.Send("Bars(Clone)", "ClickButton");
			game.Until(() => Caching.IsVersionCached(bundle, BundleManager.Instance.GetBundleVersion()));
			// A second click on the now cached tile opens the machine; the coinsBox label
			// appearing is the sign that the machine scene is up.
			game.Send("Bars(Clone)", "ClickButton");
			game.Until(() => GameRun.Label("coinsBox") != null);
			// The client's string user id is parsed to the long key of the server's Users, and the
			// UserState returned is the server's own object, so later reads of user.Chips see what
			// the server charged and paid.
			GameServer.UserState user = game.Server.Users[long.Parse(UserManager.Instance.currentUser.userId)];
			long chips = user.Chips;

			game.Send("Slot", "Spin");
			game.Until(() => user.Chips != chips && GameRun.Label("lastWinBox") != null);
			SlotEngineNGUI slot = Object.FindObjectOfType<SlotEngineNGUI>();

			// GetTotalBet is a float, so it is rounded as the server charges it; for example 10000
			// chips, a bet of 9 and a win of 20 must leave 10011.
			Assert.Equal(chips - Mathf.RoundToInt(slot.engineExtension.GetTotalBet()) + slot.totalWin, user.Chips);
			// The coins label only catches up after the spin, so the test waits until it shows the
			// server wallet in the game's number format.
			game.Until(() => GameRun.Label("coinsBox") == StringUtils.FormatNumberToString(user.Chips));
		}
	}

	[Fact]
	public void ASpinOnFever7sMovesTheWalletByWonLessBet()
	{
		using (GameRun game = new GameRun()) {
			GameServer.UserState user = Open(game, "Fever7s(Clone)", MachineType.Fever7s);
			SlotEngineNGUI slot = Object.FindObjectOfType<SlotEngineNGUI>();
			// Reset to the wallet just before each spin, so the final assertion covers only the
			// last spin and not the ones played before it.
			long chips = 0;

			// Spins until a paid spin wins, so the win is counted too; free spins won on the way play out.
			for (int i = 0; i < 50 && (slot.totalWin == 0 || slot.slotGotScatter); i++) {
				// The long timeout of 600 lets free spins won on an earlier spin play out, since
				// they change the wallet without a paid bet.
				game.Until(() => !slot.IsSpinBlocked() && !slot.freeSpinsModeActive, 600);
				chips = user.Chips;
				game.Send("Slot", "Spin");
				game.Until(() => !slot.isSpinning && !slot.waitingForSpinResults);
			}

			// The machine must have loaded its own extension, so the bet and win read below come
			// from the Fever7s rules.
			Assert.IsType<SlotEngineExtensionFever7s>(slot.engineExtension);
			Assert.True(slot.totalWin > 0);
			Assert.Equal(chips - Mathf.RoundToInt(slot.engineExtension.GetTotalBet()) + slot.totalWin, user.Chips);
		}
	}

	[Fact]
	public void AnUnlockedFirewolfOpensAndItsExtensionCountsTheWin()
	{
		using (GameRun game = new GameRun()) {
			game.LoginAsGuest();
			GameServer.UserState user = game.Server.Users[long.Parse(UserManager.Instance.currentUser.userId)];
			// A fresh guest's gold is captured so the unlock cost can be checked.
			long gold = user.Gold;
			LobbyElement tile = Player.ActiveComponents<LobbyElement>().Find(e => e.machineType == MachineType.FireWolf);
			// On a locked tile the first click unlocks it, and the assertion below ties that
			// unlock to exactly 50 gold.
			game.Send("FireWolf(Clone)", "ClickButton");
			game.Until(() => !tile.isLocked);
			Assert.Equal(gold - 50, user.Gold);
			// The next click opens the machine; no separate wait for the cache appears here, and
			// the coinsBox wait covers the download.
			game.Send("FireWolf(Clone)", "ClickButton");
			game.Until(() => GameRun.Label("coinsBox") != null);
			SlotEngineNGUI slot = Object.FindObjectOfType<SlotEngineNGUI>();
			long chips = user.Chips;

			game.Send("Slot", "Spin");
			game.Until(() => !slot.isSpinning && !slot.waitingForSpinResults);

			Assert.IsType<SlotEngineExtensionFirewolf>(slot.engineExtension);
			Assert.True(slot.totalWin > 0);
			Assert.Equal(chips - Mathf.RoundToInt(slot.engineExtension.GetTotalBet()) + slot.totalWin, user.Chips);
		}
	}

	[Fact]
	public void BetUpAndDownMoveAlongTheBetStepsAndTheServerTakesTheShownBet()
	{
		using (GameRun game = new GameRun()) {
			GameServer.UserState user = Open(game, "Bars(Clone)", MachineType.Bars);
			SlotEngineNGUI slot = Object.FindObjectOfType<SlotEngineNGUI>();
			// The bet at the first step, used as the base for the ratios below.
			long firstBet = Mathf.RoundToInt(slot.engineExtension.GetTotalBet());

			game.Send("Slot", "BetUp");
			game.Send("Slot", "BetUp");
			// Two steps up and one down from step 0 leave the index at 1.
			game.Send("Slot", "BetDown");
			long bet = Mathf.RoundToInt(slot.engineExtension.GetTotalBet());
			Assert.Equal(1, slot.betStepsIndex);
			// The total bet scales with the step value; with steps 1 and 2 and a first bet of 9,
			// the bet at index 1 is 9 * 2 / 1 = 18.
			Assert.Equal(firstBet * slot.betSteps[1] / slot.betSteps[0], bet);
			Assert.Equal(StringUtils.FormatNumberToString(bet), GameRun.Label("betBox"));

			game.Send("Slot", "Spin");
			game.Until(() => !slot.isSpinning && !slot.waitingForSpinResults);
			// For a fresh guest the server's MachineXp entry under 101 holds exactly the bet of
			// the one spin played, so the server took the bet the label showed.
			Assert.Equal(bet, user.MachineXp[101]);
			game.Send("Slot", "BetDown");
			game.Send("Slot", "BetDown");
			// From index 1 one BetDown reaches step 0 and the second stays there, so the label is
			// back at the first bet.
			Assert.Equal(StringUtils.FormatNumberToString(firstBet), GameRun.Label("betBox"));
		}
	}

	[Fact]
	public void AutospinSpinsAgainByItselfUntilTurnedOff()
	{
		using (GameRun game = new GameRun()) {
			GameServer.UserState user = Open(game, "Bars(Clone)", MachineType.Bars);
			SlotEngineNGUI slot = Object.FindObjectOfType<SlotEngineNGUI>();
			long bet = Mathf.RoundToInt(slot.engineExtension.GetTotalBet());

			game.Send("Slot", "ToggleAutospin");
			// The entry grows by one bet per spin, so reaching three bets proves at least three
			// spins ran by themselves; the wait allows up to 120.
			game.Until(() => user.MachineXp.ContainsKey(101) && user.MachineXp[101] >= 3 * bet, 120);
			game.Send("Slot", "ToggleAutospin");
			// The spin already under way when autospin is turned off still finishes before the
			// snapshot is taken.
			game.Until(() => !slot.isSpinning && !slot.waitingForSpinResults);
			long xp = user.MachineXp[101];
			// Twenty more seconds with no change in the entry shows that no further spin started.
			Player.RunFor(20);

			Assert.False(slot.isAutospinOn);
			Assert.Equal(xp, user.MachineXp[101]);
		}
	}

	[Fact]
	public void ThePaytableShowsItsPagesInTurnAndHoldsTheSpin()
	{
		using (GameRun game = new GameRun()) {
			GameServer.UserState user = Open(game, "Bars(Clone)", MachineType.Bars);
			PaytableManager paytable = Object.FindObjectOfType<PaytableManager>();
			long chips = user.Chips;

			game.Send("Paytable", "TogglePaytableVisibility");
			Assert.True(paytable.spritePanel.enabled);
			Assert.Equal("paytable_0", paytable.spritePanel.spriteName);
			game.Send("Paytable", "CycleForward");
			Assert.Equal("paytable_1", paytable.spritePanel.spriteName);
			// Going back twice from page 1 passes page 0 and wraps to the last page, paytable_3.
			game.Send("Paytable", "CycleBack");
			game.Send("Paytable", "CycleBack");
			Assert.Equal("paytable_3", paytable.spritePanel.spriteName);
			game.Send("Slot", "Spin");
			Player.RunFor(5);
			// A Spin sent while the paytable is open charges nothing, even after five seconds of
			// play.
			Assert.Equal(chips, user.Chips);

			game.Send("Paytable", "TogglePaytableVisibility");
			Assert.False(paytable.spritePanel.enabled);
			// Closing the paytable leaves Time.timeScale at 1, so the game runs at normal speed
			// again.
			Assert.Equal(1f, Time.timeScale);
		}
	}

	[Fact]
	public void ASpinWithoutTheCoinsForTheBetShowsTheOutOfCoinsPopup()
	{
		using (GameRun game = new GameRun()) {
			GameServer.UserState user = Open(game, "Bars(Clone)", MachineType.Bars);
			// Only the server wallet is set to 5 chips; the restart and second login make the
			// client load it.
			user.Chips = 5;
			game.Restart();
			game.LoginAsGuest();
			game.Send("Bars(Clone)", "ClickButton");
			game.Until(() => GameRun.Label("coinsBox") != null);

			game.Send("Slot", "Spin");
			game.Until(() => GameRun.Label("contentMessage") != null);

			Assert.Equal(StringUtils.OutOfCoins.contentText, GameRun.Label("contentMessage"));
			// The refused spin charged nothing.
			Assert.Equal(5, user.Chips);

			// The popup's OK opens the store, whose free coins go into the wallet here too, away from the lobby.
			game.Send("PopupDefault(Clone)", "OnConfim");
			game.Until(() => GameRun.Exists("PopupPaywall(Clone)"));
			// Console output is captured to look for exceptions logged while the store pays out,
			// and the finally block puts the real console back even when the wait fails.
			TextWriter console = System.Console.Out;
			StringWriter output = new StringWriter();
			System.Console.SetOut(output);
			try {
				game.Send("PopupPaywall(Clone)", "GetFreeCoinsButtonPressed");
				// The client wallet reaching 505 means the store's free coins (500) were added to
				// the 5 left.
				game.Until(() => UserManager.Instance.currentUser.wallet.chips == 505);
			} finally {
				System.Console.SetOut(console);
			}

			Assert.Equal(505, user.Chips);
			Assert.DoesNotContain("NullReferenceException", output.ToString());
		}
	}

	[Fact]
	public void AFever7sTournamentAtAFractionalRateConvertsTheWinAndTheWheelLabelsAtThatRate()
	{
		using (GameRun game = new GameRun()) {
			game.LoginAsGuest();
			// Joining room 2002 returns the slot engine of that tournament's machine.
			SlotEngineNGUI slot = TournamentTests.Join(game, 2002);
			SlotBonusWheelsController wheels = slot.UIEngine.slotBonusWheels;
			float rate = slot.tournamentRoom.conversionRate;
			Assert.Equal(0.4f, rate);

			// A wheel's slot holds what the wheel pays for it: the amount at the bet, converted at the room's rate.
			foreach (SlotWheelItemList list in wheels.configuration.wheelItemsLists.Where(l => l.wheelItemsType != WheelSubType.Multiplier)) {
				foreach (SlotWheelItem item in list.wheelItems) {
					// The amount is rounded at the bet, then rounded again after conversion; an
					// amount of 2 at a bet of 45 gives 90, and 90 * 0.4 gives 36.
					Assert.Equal((long)Mathf.Round(Mathf.Round(item.amount * wheels.currentTotalBet) * rate), item.multipliedAmount);
				}
			}
			// Seed 4 draws a line of three; its win is converted at the rate itself.
			Player.RandomSeed = 4;
			game.Send("Slot", "Spin");
			// The line bet is the total bet spread over all lines of linesRules.
			long lineBet = Mathf.RoundToInt(slot.engineExtension.GetTotalBet() / slot.linesRules.Length);
			// Each winning line pays the line bet times the payout for its symbol and the count of
			// that symbol on the line.
			long won = slot.winningLines.Sum(l => lineBet * (long)slot.symbols[l.symbolIndex].payoutTable[l.symbolCounter]);
			Assert.True(won > 0);
			// The raw win is converted once at the rate; a raw win of 30 would count as 12.
			Assert.Equal((long)Mathf.Round(won * rate), slot.totalWin);
			game.Until(() => !slot.isSpinning && !slot.waitingForSpinResults);
			// Once the spin ends, the tournament score holds the converted win of this one spin.
			Assert.Equal(slot.totalWin, slot.tournamentTotalScore);
		}
	}

	[Fact]
	public void WithFewerLinesSelectedEachWinningLinePaysTheBetOfALine()
	{
		using (GameRun game = new GameRun()) {
			Open(game, "Bars(Clone)", MachineType.Bars);
			SlotEngineNGUI slot = Object.FindObjectOfType<SlotEngineNGUI>();
			// Five of the nine lines, at the third bet step; no control of the scene sets the lines, so the test does.
			slot.selectedLinesAmount = 5;
			game.Send("Slot", "BetUp");
			game.Send("Slot", "BetUp");
			// Spins until one has a winning line and no scatter, at most 50 spins, waiting out any
			// free spins between them.
			for (int i = 0; i < 50 && (slot.winningLines.Count == 0 || slot.slotGotScatter); i++) {
				game.Until(() => !slot.IsSpinBlocked() && !slot.freeSpinsModeActive, 600);
				game.Send("Slot", "Spin");
				game.Until(() => !slot.isSpinning && !slot.waitingForSpinResults);
			}

			// The bet step value is the bet of one line.
			long lineBet = slot.betSteps[slot.betStepsIndex];
			// Five selected lines at that line bet make the total bet, not nine lines.
			Assert.Equal(5 * lineBet, Mathf.RoundToInt(slot.engineExtension.GetTotalBet()));
			// Each winning line pays at the line bet times its payout, whatever the number of
			// lines selected.
			Assert.Equal(slot.winningLines.Sum(l => lineBet * (long)slot.symbols[l.symbolIndex].payoutTable[l.symbolCounter]), slot.totalWin);
		}
	}

	/// <summary>
	/// Logs in as a guest, downloads and opens the machine of the given tile, and returns the
	/// server's live state for the current user; it is internal so other test classes can open a
	/// machine the same way.
	/// </summary>
	internal static GameServer.UserState Open(GameRun game, string tile, MachineType machine)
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
