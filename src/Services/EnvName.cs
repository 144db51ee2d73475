namespace Services
{
	/// <summary>
	/// The server environments a build can run against.
	/// </summary>
	public enum EnvName
	{
		Production,
	}
}
