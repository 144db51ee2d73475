using Zenmetor.Facebook;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3.Facebook
{
	/// <summary>
	/// The posts the game shares on Facebook.
	/// </summary>
	public static class ShareAdapter
	{
		public static ShareData ShareLevelUp(int level)
		{
			return new ShareData { description = string.Format(Strings.GetString("LID_SHARE_LEVEL_UP"), level) };
		}
	}
}
