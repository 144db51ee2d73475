namespace Zenmetor.ZenmetorAnalytic
{
	public static class Facebook
	{
		/// <summary>
		/// What a Facebook brag was about.
		/// </summary>
		public enum BragType
		{
			LevelUp,
		}
	}
}
