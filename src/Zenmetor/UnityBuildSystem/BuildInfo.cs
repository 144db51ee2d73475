namespace Zenmetor.UnityBuildSystem
{
	/// <summary>
	/// What the build system stamps into a build; a build made outside it is a development build.
	/// </summary>
	public static class BuildInfo
	{
		public static string buildTag = "development";
	}
}
