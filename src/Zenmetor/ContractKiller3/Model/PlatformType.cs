namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// The store an IAP is sold on. The files spell the platforms several ways; the names of one
	/// platform share its value.
	/// </summary>
	public enum PlatformType
	{
		ANDROID = 0,
		GOOGLE = 0,
		Android = 0,
		AMAZON = 1,
		Amazon = 1,
		PLATFORM_ANDROID_AMAZON = 1,
		// The bank's name for the store of every non-Amazon build.
		PLATFORM_IOS = 0,
	}
}
