/*
 * Holds a trap's localizable texts, per-level trigger chances and effect ids, and resolves those
 * ids into GameplayEffectRef objects when the reference is cached.
 */
using System.Collections.Generic;
using Zenmetor.StringInterning;
namespace Zenmetor.ContractKiller3.Model
{
	public class TrapRef : EntityRef, ILocRef, IPackRef
	{
		[LocalizableField]
		public string lid { get; set; }

		[LocalizableField]
		public string lid_description;

		[LocalizableField]
		public string lid_description_for_enemy;

		public string storeBannerPrefab;

		public List<string> gameplayEffects;
		public List<float> chanceByLevel;

		public List<string> evolves;

		public int trapSlotId;

		public List<GameplayEffectRef> effects;

		public InternedString pack_id { get; set; }

		/// <summary>
		/// Level is 1-based: with chanceByLevel [0.1, 0.5], level 2 gives 0.5. Levels outside
		/// 1..Count, or stored values outside 0..1, give 0.
		/// </summary>
		public float GetChance(int level)
		{
			if (level < 1 || level > chanceByLevel.Count)
			{
				return 0;
			}

			var chance = chanceByLevel[level - 1];
			if (chance < 0 || chance > 1)
			{
				return 0;
			}

			return chance;
		}

		public override void CacheReference(IReference iReference)
		{
			// Rebuilds effects from scratch on each call, in gameplayEffects order, with one
			// lookup per id.
			effects = new List<GameplayEffectRef>();
			foreach (var gameplayEffect in gameplayEffects)
			{
				effects.Add(iReference.Get<GameplayEffectRef>(gameplayEffect));
			}
		}
	}
}
