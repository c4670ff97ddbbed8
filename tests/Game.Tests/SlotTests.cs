using UnityEngine;
using Xunit;

public class SlotTests
{
	[Fact]
	public void AClassicMachineOpensAndASpinMovesTheWalletByWonLessBet()
	{
		using (GameRun game = new GameRun()) {
			game.LoginAsGuest();
			string bundle = BundleManager.Instance.bundlesReferences[MachineType.Bars];
			game.Send("Bars(Clone)", "ClickButton");
			game.Until(() => Caching.IsVersionCached(bundle, BundleManager.Instance.GetBundleVersion()));
			game.Send("Bars(Clone)", "ClickButton");
			game.Until(() => GameRun.Label("coinsBox") != null);
			GameServer.UserState user = game.Server.Users[long.Parse(UserManager.Instance.currentUser.userId)];
			long chips = user.Chips;

			game.Send("Slot", "Spin");
			game.Until(() => user.Chips != chips && GameRun.Label("lastWinBox") != null);
			SlotEngineNGUI slot = Object.FindObjectOfType<SlotEngineNGUI>();

			Assert.Equal(chips - Mathf.RoundToInt(slot.engineExtension.GetTotalBet()) + slot.totalWin, user.Chips);
			game.Until(() => GameRun.Label("coinsBox") == StringUtils.FormatNumberToString(user.Chips));
		}
	}
}
