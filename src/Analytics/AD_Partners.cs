namespace Analytics
{
	/// <summary>
	/// The video ad networks, as analytics names them.
	/// </summary>
	public enum AD_Partners
	{
		ADCOLONY,
		FLURRYADS
	}
}
