namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Id conventions of the catalogue.
	/// </summary>
	public static class IDs
	{
		/// <summary>
		/// The suffix of a record id made for the build's store: "_amazon" on Amazon builds, else
		/// "_google".
		/// </summary>
		public static string GetPlatformPostfix()
		{
			return AJavaTools.Properties.IsBuildAmazon() ? "_amazon" : "_google";
		}
	}
}
