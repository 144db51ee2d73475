// A plain stand-in for the PlayHaven ad SDK's content requests: it shows nothing and only logs and keeps what it is told.
using UnityEngine;

namespace Zenmetor.PlayHavenInterface
{
	/// <summary>
	/// The game's PlayHaven placements (Env.playhaven): whether the next game-launch placement is
	/// to be skipped, and how many pending requests were cancelled.
	/// </summary>
	public class PlayHaven
	{
		const string Prefix = "PlayHaven: ";

		public bool skipNextGameLaunch { get; private set; }
		public int cancelledRequests { get; private set; }

		public void SkipNextGameLaunch()
		{
			Debug.Log(Prefix + "SkipNextGameLaunch");
			skipNextGameLaunch = true;
		}

		public void CancelRequest()
		{
			Debug.Log(Prefix + "CancelRequest");
			cancelledRequests++;
		}
	}
}
