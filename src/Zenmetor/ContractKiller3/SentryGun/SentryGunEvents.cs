namespace Zenmetor.ContractKiller3.SentryGun
{
	/// <summary>
	/// The events that move a turret's state machine; each is matched by its type.
	/// </summary>
	public static class SentryGunEvents
	{
		public class Alerted { }
		public class Killed { }
		public class TargetingComplete { }
		public class LostTarget { }
		public class NeedsRetargeting { }
		public class FinalSequenceState { }
	}
}
