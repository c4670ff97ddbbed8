/*
 * Covers the boot and login path: reading init data, the server address and online check, the
 * forced update, loading the Android expansion file, guest and Facebook logins, user reset, and a
 * refused request during login. Tests run a GameRun with command-line style arguments that shape
 * the served data and the platform, then wait on scene objects and labels. Static hooks outlive
 * one run, so each test puts them back in a finally block: Network.Status, Player.Platform,
 * Console.Out and GooglePlayDownloader.ExpansionFolder.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void BootReadsTheInitDataAndOpensTheLoginScene()
	{
		using (GameRun game = new GameRun()) {
			game.Until(() => GameRun.Exists("UserSelectionController"));

			// The support address comes from the init data read at boot.
			Assert.Equal("support@example.invalid", Connection.Instance.supportMailAddresses);
			Assert.Equal("Play as guest", GameRun.Label("guestUserButtonLabel"));
		}
	}

	[Fact]
	public void TheServerIsCalledOverHttpsAndADeviceBehindNATOrStillTestingIsOnline()
	{
		using (GameRun game = new GameRun()) {
			string url = null;
			// The callback receives the WWW of the init request, so the test can read the URL it
			// used.
			Connection.Instance.GetInitData(www => url = www.url);
			game.Until(() => url != null);

			// The request goes over https.
			Assert.StartsWith("https://balancer.example", url);
			try {
				// A port-restricted NAT and a status not yet determined both count as online.
				foreach (ConnectionTesterStatus status in new[] { ConnectionTesterStatus.LimitedNATPunchthroughPortRestricted, ConnectionTesterStatus.Undetermined }) {
					Network.Status = status;
					Assert.True(Connection.Instance.isDeviceOnline());
				}
				Network.Status = ConnectionTesterStatus.Error;
				// Only a failed test counts as offline here.
				Assert.False(Connection.Instance.isDeviceOnline());
			} finally {
				// Restores the default status so later tests see an online device.
				Network.Status = ConnectionTesterStatus.PublicIPIsConnectable;
			}
		}
	}

	[Fact]
	public void AClientBelowTheServersMinimumVersionIsAskedToUpdateAndTheOKOpensTheStore()
	{
		// On iOS the OK opens the App Store page, elsewhere the Play Store's.
		foreach (RuntimePlatform platform in new[] { RuntimePlatform.LinuxPlayer, RuntimePlatform.IPhonePlayer }) {
			// The minimum version given is above the client's, so boot shows the forced-update
			// popup.
			using (GameRun game = new GameRun("--min-version", "1.0.1")) {
				// Set right after the run starts, before the popup's OK picks the store link.
				Player.Platform = platform;
				game.Until(() => GameRun.Exists("PopupForcedUpdate(Clone)"));
				TextWriter console = System.Console.Out;
				StringWriter output = new StringWriter();
				System.Console.SetOut(output);
				try {
					// The OK writes its OpenURL call to the console, which is captured here.
					game.Send("PopupForcedUpdate(Clone)", "OnConfim");
				} finally {
					System.Console.SetOut(console);
				}

				Assert.Contains(platform == RuntimePlatform.IPhonePlayer ? "OpenURL: itms-apps://itunes.apple.com/app/id" + GlobalConfig.itunesID
					: "OpenURL: market://details?id=" + GlobalConfig.androidPackage, output.ToString());
				// Boot stops at the forced update, and the login scene never opens.
				Assert.False(GameRun.Exists("UserSelectionController"));
			}
		}
	}

	[Fact]
	public void OnAndroidTheBootLoadsTheExpansionFile()
	{
		string folder = Directory.CreateTempSubdirectory("obb").FullName;
		// The file name carries the expansion file's main version and package, as the downloader
		// looks for it.
		string obb = Path.Combine(folder, "main.1.com.example.game.obb");
		File.WriteAllText(obb, "expansion");
		bool loaded = false;
		// The handler is attached before the run starts, so a load at boot is not missed.
		ObbDownloader.onLoadSuccessful += () => loaded = true;
		using (GameRun game = new GameRun("--android", "--obb", folder)) {
			game.Until(() => loaded);

			// The expansion file is cached from its file path at version 0.
			Assert.True(Caching.IsVersionCached("file://" + obb, 0));
		}
	}

	[Fact]
	public void OnAndroidWithoutAnExpansionFileTheBootReportsTheError()
	{
		string error = null;
		// The empty temp folder gives boot no expansion file to find.
		ObbDownloader.onError += message => error = message;
		using (GameRun game = new GameRun("--android", "--obb", Directory.CreateTempSubdirectory("obb").FullName)) {
			game.Until(() => error != null);

			// The downloader reports the missing file with this message.
			Assert.Equal("mainPath == null", error);
		}
	}

	[Fact]
	public void OnAndroidALoadStartedBeforeTheExpansionFileArrivesLoadsItOnceItIsThere()
	{
		// The boot scene alone: the start moves on to the login scene once the file is reported missing.
		string folder = Directory.CreateTempSubdirectory("obb").FullName;
		bool loaded = false;
		ObbDownloader.onLoadSuccessful += () => loaded = true;
		// Sets up the Android platform and the folders by hand, with no GameRun, so only the
		// downloader runs.
		Player.Reset();
		Player.DataFolder = folder;
		Player.Platform = RuntimePlatform.Android;
		GooglePlayDownloader.ExpansionFolder = folder;
		try {
			ObbDownloader obb = new GameObject("ObbDownloader").AddComponent<ObbDownloader>();
			// Lets the downloader find no file first.
			Player.RunFor(0.2f);

			// Starts a load by name while the file is still missing.
			obb.StartCoroutine("LoadLevel"); // as the debug screen's download button does
			Player.RunFor(0.2f);
			File.WriteAllText(Path.Combine(folder, "main.1.com.example.game.obb"), "expansion");

			// The running load must pick up the file written after it began, within 5 seconds.
			Assert.True(Player.RunUntil(() => loaded, 5));
		} finally {
			Player.Platform = RuntimePlatform.LinuxPlayer;
			GooglePlayDownloader.ExpansionFolder = null;
		}
	}

	[Fact]
	public void AFirstGuestLoginCollectsTheWelcomeBonusIntoTheServersWalletAndASecondStartKeepsTheUser()
	{
		using (GameRun game = new GameRun()) {
			game.Until(() => GameRun.Exists("UserSelectionController"));
			game.Send("UserSelectionController", "DidSelectGuestUser");
			game.Until(() => GameRun.Exists("PopupWelcomeBonus(Clone)"));

			// Before the bonus is collected, the wallet shows 0.
			Assert.Equal("0", GameRun.Label("coinsLabel"));
			Assert.Equal("Welcome! Enjoy 50,000 free coins.", GameRun.Label("contentMessage"));
			game.CollectWelcomeBonus();
			long userId = long.Parse(UserManager.Instance.currentUser.userId);
			// After collecting, the gold label shows the server's gold.
			Assert.Equal(game.Server.Users[userId].Gold.ToString(), GameRun.Label("goldsLabel"));

			// The name is changed on the server only, so the second login must read it from there.
			game.Server.Users[userId].Name = "Zoë";
			game.Restart();
			game.LoginAsGuest();

			Assert.Equal(userId.ToString(), UserManager.Instance.currentUser.userId);
			Assert.Equal("Zoë", UserManager.Instance.currentUser.avatar.name);
			// The second login found the same user, with no new one created and no second bonus.
			Assert.Single(game.Server.Users);
			Assert.False(GameRun.Exists("PopupWelcomeBonus(Clone)"));
		}
	}

	[Fact]
	public void FacebookLoginOpensTheLobby()
	{
		using (GameRun game = new GameRun()) {
			game.Until(() => GameRun.Exists("UserSelectionController"));
			game.Send("UserSelectionController", "DidSelectConnectWithFB");
			game.Until(() => GameRun.Label("coinsLabel") != null);

			// The logged-in user is the one server user holding a Facebook token.
			Assert.Equal(UserManager.Instance.currentUser.userId, game.Server.Users.Values.Single(u => u.FacebookToken != null).Id.ToString());
		}
	}

	[Fact]
	public void ASeamlessFacebookLoginWhoseTokenExpiredIsToldSoAndAnInitWithoutCallbackRuns()
	{
		using (GameRun game = new GameRun()) {
			game.LoginAsGuest();
			int? failed = null;
			bool succeeded = false;
			UserManager.Instance.facebookSeamlessLoginSuccessCB = result => succeeded = true;
			UserManager.Instance.facebookSeamlessLoginFailureCB = error => failed = error;
			string reply = Path.Combine(game.DataFolder, "oauth.json");
			// A failed server reply with Status 1 and a token-expired error.
			File.WriteAllText(reply, "{\"Status\":1,\"Error\":\"FacebookOAuthException: the token has expired\",\"Data\":null}");
			WWW www = new WWW("file://" + reply, null, null);
			game.Until(() => www.isDone);

			// The server's answer to the seamless login's request, as Connection hands it over.
			typeof(UserManager).GetMethod("GetAuthenticatedFacebookUserSuccess", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(UserManager.Instance, new object[] { www });
			// An init without a callback must run after the failure.
			FacebookManager.Instance.FBInitOnly();

			// The error is mapped to FBTokenExpired and passed to the failure callback only.
			Assert.Equal(ErrorTypes.FBTokenExpired, failed);
			Assert.False(succeeded);
		}
	}

	[Fact]
	public void ACancelledFacebookLoginShowsTheError()
	{
		// The argument makes the Facebook login end as cancelled.
		using (GameRun game = new GameRun("--fb-cancel")) {
			game.Until(() => GameRun.Exists("UserSelectionController"));
			game.Send("UserSelectionController", "DidSelectConnectWithFB");
			game.Until(() => GameRun.Label("contentMessage") != null);

			Assert.Equal(StringUtils.ErrorFacebookAuthentication, GameRun.Label("contentMessage"));
			// A cancelled login creates no user on the server.
			Assert.Empty(game.Server.Users);
		}
	}

	[Fact]
	public void ResetUserMakesTheNextGuestLoginANewUser()
	{
		using (GameRun game = new GameRun()) {
			game.LoginAsGuest();
			string firstUser = UserManager.Instance.currentUser.userId;

			game.Restart();
			game.Until(() => GameRun.Exists("UserSelectionController"));
			// Resetting drops the stored user, so the next guest login creates another.
			game.Send("UserSelectionController", "DidSelectResetUserButton");
			game.LoginAsGuest();

			Assert.NotEqual(firstUser, UserManager.Instance.currentUser.userId);
			Assert.Equal(2, game.Server.Users.Count);
		}
	}

	[Fact]
	public void ARefusalOnTheLoginChainShowsTheErrorThatRestartsTheLogin()
	{
		// The server refuses this call in the login chain.
		using (GameRun game = new GameRun("--refuse", "LobbyAPI/GetLevelExperience")) {
			game.Until(() => GameRun.Exists("UserSelectionController"));
			game.Send("UserSelectionController", "DidSelectGuestUser");
			// Kept to check later that this controller was destroyed.
			UserSelectionController login = Object.FindObjectOfType<UserSelectionController>();
			game.Until(() => GameRun.Label("contentMessage") == StringUtils.ErrorTryAgainMessage);
			NGUIPopup popup = Object.FindObjectOfType<NGUIPopup>();

			popup.OnConfim();
			// Unity's null check is true for a destroyed object, so this waits for the old
			// controller to go and a new login scene to load.
			game.Until(() => login == null && GameRun.Exists("UserSelectionController"));

			// The error popup is gone with the old scene.
			Assert.True(popup == null);
		}
	}
}
