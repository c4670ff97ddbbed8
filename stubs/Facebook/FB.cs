// Stand-in for Facebook.Unity's FB: init works at once, login gives a token for a local user unless CancelLogin is set.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
	public delegate void InitDelegate();

	public delegate void FacebookDelegate<T>(T result);

	public static class FB
	{
		private const string LocalUserId = "1";

		// When true, the login answers cancelled: not logged in, no token.
		public static bool CancelLogin;

		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get; private set; }

		public static void Init(InitDelegate onInitComplete)
		{
			IsInitialized = true;
			onInitComplete();
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			IsLoggedIn = !CancelLogin;
			AccessToken.CurrentAccessToken = IsLoggedIn ? new AccessToken("fb-token-" + LocalUserId) : null;
			Console.WriteLine("FB: login " + (IsLoggedIn ? "as local user " + LocalUserId : "cancelled"));
			callback(new LoginResult());
		}

		public static void LogOut()
		{
			IsLoggedIn = false;
			AccessToken.CurrentAccessToken = null;
		}

		public static void ActivateApp()
		{
			Console.WriteLine("FB: ActivateApp");
		}
	}
}
