using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// One run of the game as the start program makes it: the server stand-in, the scene setups and scene 0,
/// in a data folder of its own; frames are run by the test.
/// </summary>
public sealed class GameRun : IDisposable
{
	public readonly GameServer.Server Server;
	public readonly string DataFolder = Directory.CreateTempSubdirectory("game-run").FullName;

	public GameRun(params string[] args)
	{
		Server = Start(args, null);
	}

	private GameServer.Server Start(string[] args, GameServer.Server server)
	{
		Player.Reset();
		// The billing SDK's events start empty, as in a new process: no store handlers of an earlier run.
		foreach (string handlers in new[] { "onPurchaseCompleteEvent", "onPurchaseFailed" }) {
			typeof(Unibill.Unibiller).GetField(handlers, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
		}
		// Analytics start once per process: each run's SDK component gets the game's listeners, as in a new process.
		typeof(Analytics).GetField("initialised", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
		Player.Platform = RuntimePlatform.LinuxPlayer;
		Facebook.Unity.FB.CancelLogin = false;
		GooglePlayDownloader.ExpansionFolder = null;
		List<string> all = new List<string>(args) { "--data", DataFolder, "--seed", "7" };
		return GameHost.Start(all.ToArray(), server);
	}

	/// <summary>
	/// A second start of the program against the same server, keeping the data folder.
	/// </summary>
	public void Restart(params string[] args)
	{
		Start(args, Server);
	}

	public void Until(Func<bool> done, float seconds = 30)
	{
		if (!Player.RunUntil(done, seconds)) {
			throw new TimeoutException("the game did not get there in " + seconds + " s");
		}
	}

	public void Send(string objectName, string method, string argument = null)
	{
		Program.Send(objectName, method, argument);
	}

	public static string Label(string name)
	{
		UILabel label = Player.ActiveComponents<UILabel>().Find(l => l.name == name);
		return label == null ? null : label.text;
	}

	public static bool Exists(string objectName)
	{
		return GameObject.Find(objectName) != null;
	}

	public void LoginAsGuest()
	{
		Until(() => Exists("UserSelectionController"));
		Send("UserSelectionController", "DidSelectGuestUser");
		Until(() => Label("coinsLabel") != null);
		if (UserManager.Instance.currentUser.isFirstTimeLogin) {
			CollectWelcomeBonus();
		}
	}

	// A new user's wallet shows once the welcome popup's Collect is pressed.
	public void CollectWelcomeBonus()
	{
		Until(() => Exists("PopupWelcomeBonus(Clone)"));
		Send("PopupWelcomeBonus(Clone)", "OnConfim");
		Until(() => Label("coinsLabel") == StringUtils.FormatNumberToString(Server.Users[long.Parse(UserManager.Instance.currentUser.userId)].Chips));
	}

	public void Dispose()
	{
		Server.Stop();
	}
}
