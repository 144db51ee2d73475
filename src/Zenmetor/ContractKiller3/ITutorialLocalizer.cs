namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Turns a tutorial text id into the text shown.
	/// </summary>
	public interface ITutorialLocalizer
	{
		string Localize(string id);
	}
}
