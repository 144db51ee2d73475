namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// A voice-over set, named by a body skin.
	/// </summary>
	public class VoiceoverRef : EntityRef
	{
	}
}
