// Stand-in for Facebook.Unity's AccessToken: the token of the current login, null when logged out.
namespace Facebook.Unity
{
	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }

		public string TokenString { get; private set; }

		internal AccessToken(string tokenString)
		{
			TokenString = tokenString;
		}
	}
}
