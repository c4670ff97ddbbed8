/*
 * Covers the store and lobby spending: paid and unpaid purchases, the purchase's analytics report,
 * requests that time out, unlocking machines with gold, bundle downloads, and a tournament prize
 * alert. Client labels are checked against the GameServer user, which holds the real wallet.
 * Unibiller.PayNextPurchase marks only the next purchase as paid. The "--refuse" argument makes
 * the server refuse the given path. Tile waits until a machine's lobby tile exists and has its
 * gold label.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class StoreTests
{
	private static LobbyElement Tile(GameRun game, MachineType type)
	{
		LobbyElement tile = null;
		// The assignment inside the condition keeps the found tile, and the wait ends only once
		// its gold label text is set.
		game.Until(() => (tile = Player.ActiveComponents<LobbyElement>().Find(e => e.machineType == type)) != null && tile.goldAmount.text != null);
		return tile;
	}

	[Fact]
	public void APaidPurchaseIsValidatedAndTheLobbyShowsTheServersWallet()
	{
		using (GameRun game = new GameRun()) {
			game.LoginAsGuest();
			GameServer.UserState user = game.Server.Users.Values.Single();
			game.Send("LobbySceneController", "OpenPaywallPopupOnSpinsTab");
			game.Send("PopupPaywall(Clone)", "SelectBundlesTab");

			Unibill.Unibiller.PayNextPurchase();
			game.Send("PopupPaywall(Clone)", "BuyButtonRow2Pressed");
			// Waits for both labels, since gold and coins update apart.
			game.Until(() => GameRun.Label("goldsLabel") == "280" && GameRun.Label("coinsLabel") == StringUtils.FormatNumberToString(158000));

			Assert.Equal(280, user.Gold);
			Assert.Equal(158000, user.Chips);
		}
	}

	[Fact]
	public void APurchaseOnACommaDecimalDeviceReportsItsRevenueWithADecimalPoint()
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		// German formatting uses a comma as decimal mark, which the report must not use; the
		// finally block restores the culture for later tests.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try {
			using (GameRun game = new GameRun()) {
				game.LoginAsGuest();
				game.Send("LobbySceneController", "OpenPaywallPopup");
				// Clears earlier calls so the wait below sees only this purchase.
				AppsFlyer.Calls.Clear();

				Unibill.Unibiller.PayNextPurchase();
				game.Send("PopupPaywall(Clone)", "BuyButtonRow0Pressed");
				game.Until(() => AppsFlyer.Calls.Any(call => call.StartsWith("trackRichEvent af_purchase")));

				// The revenue is written with a decimal point whatever the culture.
				Assert.Contains("trackRichEvent af_purchase af_currency=USD, af_revenue=0.99, af_quantity=1", AppsFlyer.Calls);
			}
		} finally {
			CultureInfo.CurrentCulture = culture;
		}
	}

	[Fact]
	public void AGetAndAPostThatTimeOutShowTheErrorPopup()
	{
		using (GameRun game = new GameRun()) {
			game.LoginAsGuest();
			Tile(game, MachineType.FireWolf);
			Connection connection = Connection.Instance;

			// A zero timeout applies to the request this click starts; it is restored right after,
			// so only that request times out.
			connection.defaultTimeoutMilliseconds = 0;
			game.Send("FireWolf(Clone)", "ClickButton");
			connection.defaultTimeoutMilliseconds = 10000;
			game.Until(() => GameRun.Label("contentMessage") == StringUtils.ErrorOpsMessage);
			game.Send("PopupDefault(Clone)", "OnConfim");
			game.Until(() => !GameRun.Exists("PopupDefault(Clone)"));

			game.Send("LobbySceneController", "OpenPaywallPopup");
			Unibill.Unibiller.PayNextPurchase();
			// The same is done for the purchase's post.
			connection.defaultTimeoutMilliseconds = 0;
			game.Send("PopupPaywall(Clone)", "BuyButtonRow0Pressed");
			connection.defaultTimeoutMilliseconds = 10000;
			// The error shows once the paywall is closed.
			game.Send("PopupPaywall(Clone)", "OnCancel");
			game.Until(() => GameRun.Label("contentMessage") == StringUtils.ErrorOpsMessage);
		}
	}

	[Fact]
	public void AnUnpaidPurchaseShowsThePurchaseErrorAndCreditsNothing()
	{
		using (GameRun game = new GameRun()) {
			game.LoginAsGuest();
			GameServer.UserState user = game.Server.Users.Values.Single();
			long chips = user.Chips;
			game.Send("LobbySceneController", "OpenPaywallPopup");
			// Without PayNextPurchase the purchase is not paid.
			game.Send("PopupPaywall(Clone)", "BuyButtonRow0Pressed");
			game.Send("PopupPaywall(Clone)", "OnCancel");
			game.Until(() => GameRun.Label("contentMessage") == StringUtils.PurchaseError);

			// Neither the server nor the label gained chips.
			Assert.Equal(chips, user.Chips);
			Assert.Equal(StringUtils.FormatNumberToString(chips), GameRun.Label("coinsLabel"));
		}
	}

	[Fact]
	public void UnlockingAMachineSpendsTheServersGoldAndTooLittleGoldShowsThePopup()
	{
		using (GameRun game = new GameRun()) {
			game.LoginAsGuest();
			GameServer.UserState user = game.Server.Users.Values.Single();
			LobbyElement fireWolf = Tile(game, MachineType.FireWolf);
			Tile(game, MachineType.HitItBig);

			game.Send("FireWolf(Clone)", "ClickButton");
			// Unlocking FireWolf costs 50 and leaves 50 gold, so a fresh guest starts with 100.
			game.Until(() => !fireWolf.isLocked && GameRun.Label("goldsLabel") == "50");
			game.Send("HitItBig(Clone)", "ClickButton");
			// HitItBig costs more than the 50 left, so the not-enough-gold popup shows.
			game.Until(() => GameRun.Label("contentMessage") != null);

			Assert.Equal(StringUtils.NotEnoughGold.contentText, GameRun.Label("contentMessage"));
			// Only the one machine was unlocked, and only on the first click.
			Assert.Equal(new long[] { 103 }, user.UnlockedMachines);
			Assert.Equal(50, user.Gold);
		}
	}

	[Fact]
	public void ABundleIsDownloadedAndCachedAndAMissingOneShowsTheError()
	{
		using (GameRun game = new GameRun("--refuse", "bundles/1000e/fever7s.android.unity3d")) {
			game.LoginAsGuest();
			LobbyElement bars = Tile(game, MachineType.Bars);
			Tile(game, MachineType.Fever7s);
			BundleManager bundles = BundleManager.Instance;

			game.Send("Bars(Clone)", "ClickButton");
			// The tile's progress bar shows as soon as the download starts and hides when it ends.
			Assert.True(bars.downloadProgress.gameObject.activeSelf);
			game.Until(() => !bars.downloadProgress.gameObject.activeSelf);
			game.Send("Fever7s(Clone)", "ClickButton");
			game.Until(() => GameRun.Label("contentMessage") != null);

			Assert.True(Caching.IsVersionCached(bundles.bundlesReferences[MachineType.Bars], bundles.GetBundleVersion()));
			// The refused bundle was never cached.
			Assert.False(Caching.IsVersionCached(bundles.bundlesReferences[MachineType.Fever7s], bundles.GetBundleVersion()));
			Assert.Equal(StringUtils.ErrorTryAgainMessage, GameRun.Label("contentMessage"));
		}
	}

	[Fact]
	public void ASecondClickWhileTheDownloadRunsStartsNoOther()
	{
		using (GameRun game = new GameRun("--refuse", "bundles/1000e/fever7s.android.unity3d")) {
			game.LoginAsGuest();
			LobbyElement fever = Tile(game, MachineType.Fever7s);
			BundleManager bundles = BundleManager.Instance;

			game.Send("Fever7s(Clone)", "ClickButton");
			// The tile's private WWW is read to know when the refused download ends.
			WWW download = (WWW)typeof(LobbyElement).GetField("www", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(fever);
			// Waits in real time, up to 10 seconds, since the WWW finishes apart from the game
			// loop; after that the server serves the bundle again.
			System.Threading.SpinWait.SpinUntil(() => download.isDone, 10000); // the refusal is in; the server then serves the file again
			game.Server.RefusedPath = null;
			// A click while the failed download is still handled must not start a second one.
			game.Send("Fever7s(Clone)", "ClickButton");
			game.Until(() => GameRun.Label("contentMessage") != null);
			// A second download, if one had started, would have time to cache the bundle.
			Player.RunFor(1);

			Assert.Equal(StringUtils.ErrorTryAgainMessage, GameRun.Label("contentMessage"));
			Assert.False(Caching.IsVersionCached(bundles.bundlesReferences[MachineType.Fever7s], bundles.GetBundleVersion()));
		}
	}

	[Fact]
	public void ATournamentsDownloadOnATileWithoutAProgressBarEndsAndAFailureShowsTheError()
	{
		using (GameRun game = new GameRun("--refuse", "bundles/1000b/barsandsevens.android.unity3d")) {
			game.LoginAsGuest();
			LobbyElement bars = Tile(game, MachineType.Bars);
			// Removes the progress bar, so the download must end without one.
			bars.downloadProgress = null;
			game.Send(TournamentTests.Row(game, 2001).name, "JoinButtonPressed");
			game.Until(() => GameRun.Exists("PopupTournamentJoin(Clone)"));
			game.Send("PopupTournamentJoin(Clone)", "JoinButtonPressed");
			// The failed download re-enables the tile, and the error shows once the join popup is closed.
			game.Until(() => bars.mainButton.isEnabled, 10);
			game.Send("PopupTournamentJoin(Clone)", "OnCancel");
			game.Until(() => GameRun.Label("contentMessage") == StringUtils.ErrorTryAgainMessage);
		}
	}

	[Fact]
	public void AcceptingATournamentWonAlertPaysThePrizeIntoTheWallet()
	{
		using (GameRun game = new GameRun("--alert", "1", "5000")) {
			game.LoginAsGuest();
			// The alert's prize shows on login.
			game.Until(() => GameRun.Label("prizeLabel") != null);
			Assert.Equal("5,000", GameRun.Label("prizeLabel"));

			game.Send("PopupTournamentWon(Clone)", "OnConfim");
			// Accepting pays the 5,000 prize on top of a 50,000 wallet.
			game.Until(() => GameRun.Label("coinsLabel") == StringUtils.FormatNumberToString(55000));

			// The server marks the alert as accepted.
			Assert.True(game.Server.Users.Values.Single().Alerts.Single().Accepted);
		}
	}
}
