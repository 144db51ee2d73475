/*
 * Caches, per weapon type, five robot shield parameter values taken from the player's highest-tier
 * evolved weapon of that type. A lookup computes a type's entry on first use or after the entry is
 * marked dirty. An entry is marked dirty whenever an evolution tier upgrade is bought. Weapons
 * below that top tier get their own base value instead of the cached one. The cache subscribes to
 * upgrade purchases when built and unsubscribes in its finalizer.
 */
namespace Services {
	using System.Collections.Generic;

	using Zenmetor.ContractKiller3;
	using Zenmetor.ContractKiller3.Model;

	public class EvolvedWeaponParametersCache: Message.ISubscriber, MessageWeaponUpgradeBought.ISubscriber {
		/// <summary>
		/// A null entry marks a type as dirty and forces Calculate on the next lookup.
		/// </summary>
		private Dictionary<WeaponType, Dictionary<UpgradeType, double>> _cache = new Dictionary<WeaponType, Dictionary<UpgradeType, double>>();
		private Dictionary<WeaponType, float> _maxTiers = new Dictionary<WeaponType, float>();

		public EvolvedWeaponParametersCache() {
			GameMessenger.Get<MessageWeaponUpgradeBought>().Subscribe(this);
		}

		private static readonly UpgradeType[] _cachedUpgradesTypes = new[] {
			UpgradeType.weapon_parameter_robot_shield_damage,
			UpgradeType.weapon_parameter_robot_shield_critical_chance,
			UpgradeType.weapon_parameter_robot_shield_critical_damage,
			UpgradeType.weapon_parameter_robot_shield_distortion,
			UpgradeType.weapon_parameter_robot_shield_bleed_through
		};

		~EvolvedWeaponParametersCache() {
			GameMessenger.Get<MessageWeaponUpgradeBought>().Unsubscribe(this);
		}

		public void Invalidate() {
			_cache = new Dictionary<WeaponType, Dictionary<UpgradeType, double>>();
		}

		public void SetTypeDirty(WeaponType type) {
			_cache[type] = null;
		}

		/// <summary>
		/// Example: if the top tier found has 5 stars, a 3-star weapon gets its own base value for
		/// any parameter id. A 5-star weapon gets the cached value, or false for ids outside the
		/// five cached ones. With no evolved weapon of the type, nothing is stored in _maxTiers, so
		/// every call recalculates and maxStars stays 0.
		/// </summary>
		public bool GetQuaziEvolutedParameter(PlayerWeaponRef weapon, UpgradeType parameterId, out double value) {
			var weaponType = weapon.Get_type();

			Dictionary<UpgradeType, double> valuesCache = null;
			float maxStars = 0;
			// A fresh calculation stores the max tier, which is read back for the comparison below.
			if (!_cache.TryGetValue(weaponType, out valuesCache) || valuesCache == null || !_maxTiers.TryGetValue(weaponType, out maxStars)) {
				valuesCache = new Dictionary<UpgradeType, double>();
				_cache[weaponType] = valuesCache;
				Calculate(weaponType, valuesCache);
				_maxTiers.TryGetValue(weaponType, out maxStars);
			}

			if (maxStars > weapon.stars) {
				value = weapon.GetBaseRobotParameterValue(parameterId, true);
				return true;
			}

			if (valuesCache.TryGetValue(parameterId, out value)) {
				return true;
			}

			return false;

		}

		public void OnWeaponUpgradeBought(PlayerWeaponRef weaponRef, WeaponUpgradeRef upRef) {
			if (upRef.parameter_id == UpgradeType.weapon_parameter_evolution_tier) {
				SetTypeDirty(weaponRef.Get_type());
			}
		}

		/// <summary>
		/// Keeps the larger of any stored value and the top-tier value. The caller always passes a
		/// fresh dictionary, so each of the five ids ends up holding the top-tier value.
		/// </summary>
		private void Calculate(WeaponType type, Dictionary<UpgradeType, double> upgrades) {
			var maxTierWeapon = Zenmetor.ContractKiller3.Model.InventoryUtils.GetMaxTierEvolvedWeaponOfType(Env.play.reference, type, Env.play.rules.gameState.Inventory);
			if (maxTierWeapon != null) {
				_maxTiers[type] = maxTierWeapon.stars;
				for (int i = 0; i < _cachedUpgradesTypes.Length; i++) {
					UpgradeType k = _cachedUpgradesTypes[i];
					double storedValue = 0;
					float maxTierValue = maxTierWeapon.GetBaseRobotParameterValue(k, true);

					if (!upgrades.TryGetValue(k, out storedValue) || storedValue < maxTierValue) {
						upgrades[k] = maxTierValue;
					}
				}

			}
		}
	}
}
