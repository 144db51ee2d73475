namespace Zenmetor
{
	/// <summary>
	/// The link that the game was opened with, as the platform hands it over; Clear forgets it
	/// once it has been taken.
	/// </summary>
	public static class DeepLinking
	{
		public static string url;

		public static void Clear()
		{
			url = null;
		}
	}
}
