// Stand-in for Facebook.Unity's ILoginResult: the callers read nothing from it, the session is on FB and AccessToken.
namespace Facebook.Unity
{
	public interface ILoginResult
	{
	}

	internal class LoginResult : ILoginResult
	{
	}
}
