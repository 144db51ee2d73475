using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// A sentry gun placed in a mission; its behaviour comes from its SentryGunTemplateRef, its look
	/// from the SentryGunAppearanceRef of its appearance tag.
	/// </summary>
	public class SentryGunRef : DefensiveUnitRef
	{
		/// <summary>
		/// The turret's weapon, and the state machine that drives it.
		/// </summary>
		public enum Kind
		{
			minigun,
			rocket
		}

		public InternedString template_id;
		public Kind kind;
		public string appearance_tag;
		public float health;

		/// <summary>
		/// The damage of a hit, through cover and, for rockets, of a blast further off.
		/// </summary>
		public float damage;
		public float damage_through_cover;
		public float damage_reduced;
	}
}
