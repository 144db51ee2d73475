namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// Who speaks an intro line.
	/// </summary>
	public enum LoadingIntroSpeaker
	{
		none,
	}
}
