namespace Zenmetor
{
	/// <summary>
	/// The platform's side of the link that the game was opened with; Clear tells it that the link
	/// has been taken. The link itself reaches the game as Env.deepLinkURL.
	/// </summary>
	public static class DeepLinking
	{
		public static void Clear()
		{
		}
	}
}
