namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// A sentry gun placed in a mission; its behaviour comes from its SentryGunTemplateRef.
	/// </summary>
	public class SentryGunRef : DefensiveUnitRef
	{
	}
}
