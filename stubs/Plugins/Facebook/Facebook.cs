// A plain stand-in for the Facebook sign-in and sharing: nobody signs in, so the player is always logged out and a share never succeeds.
using System;
using System.Collections.Generic;
using UnityEngine;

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

		// What was asked to be shared, in order.
		public readonly List<ShareData> shared = new List<ShareData>();

		public void ShareWithDialog(ShareData share, Action<bool> onComplete)
		{
			Debug.Log("Facebook: ShareWithDialog " + share.description);
			shared.Add(share);
			if (onComplete != null)
				onComplete(false);
		}
	}

	/// <summary>
	/// A post to share.
	/// </summary>
	public class ShareData
	{
		public string description;
	}
}
