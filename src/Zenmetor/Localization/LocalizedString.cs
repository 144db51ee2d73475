namespace Zenmetor.Localization
{
	/// <summary>
	/// A text named by its localisation id in the strings table.
	/// </summary>
	public class LocalizedString
	{
		public readonly string id;

		public LocalizedString(string id)
		{
			this.id = id;
		}
	}
}
