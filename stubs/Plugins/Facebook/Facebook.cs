// A plain stand-in for the Facebook sign-in: nobody signs in, so the player is always logged out.
namespace Zenmetor.Facebook
{
	public enum LoginState
	{
		LoggedOut,
		LoggedIn,
		LoggedInViaSdk,
	}

	/// <summary>
	/// The player's Facebook session (Env.fb).
	/// </summary>
	public class FacebookClient
	{
		public LoginState loginState
		{
			get { return LoginState.LoggedOut; }
		}
	}
}
