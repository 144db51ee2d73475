namespace Services
{
	/// <summary>
	/// Temporary: the rewarded-video service (src/Services/VideoAds.cs, held out); only what the
	/// bank calls, as that file has it: no videos are available.
	/// </summary>
	public class VideoAds : Service
	{
		public bool IsVideosAvailable()
		{
			return false;
		}
	}
}
