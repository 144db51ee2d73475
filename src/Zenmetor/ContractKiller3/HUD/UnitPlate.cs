using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
	/// <summary>
	/// A unit's plate on the HUD: it follows the unit over the world and holds the unit's shield
	/// info, which moves the plate's switcher up while a shield shows.
	/// </summary>
	public class UnitPlate : WorldPlate
	{
		private const string PREFAB_PATH = "HUD/UnitPlate";
		private const float SHIELD_BAR_HEIGHT = 20f;

		public UnitShieldInfo ShieldInfo;
		public UIPositionsSwitcher PositionsSwitcher;

		private Unit _unit;

		/// <summary>
		/// The unit's plate, shown under the HUD's plates.
		/// </summary>
		public static UnitPlate Create(Unit unit, Transform plates)
		{
			UnitPlate plate = Utils.LoadAndInstantiate(PREFAB_PATH).GetComponent<UnitPlate>();
			plate.gameObject.PlaceUnder(plates);
			plate._unit = unit;
			plate.PositionsSwitcher.Positions = new[] { Vector3.zero, SHIELD_BAR_HEIGHT * Vector3.up };
			plate.ShieldInfo.Init(unit, plate.PositionsSwitcher);
			plate.Init();
			return plate;
		}

		/// <summary>
		/// Above the unit.
		/// </summary>
		protected override Vector3? GetWorldPosition()
		{
			return _unit.transform.position + Vector3.up;
		}
	}
}
