using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A step of the guided tutorial: the text it shows, the tutorial step it completes, and when
	/// it is done.
	/// </summary>
	public abstract class TutorialStep
	{
		public abstract string textId { get; }
		public abstract TutorialData.Step completes { get; }
		public abstract bool IsDone(PlayRules rules);

		/// <summary>
		/// Whether the mission at that place in the catalogue's mission list has been won.
		/// </summary>
		protected static bool IsMissionCompleted(PlayRules rules, int index)
		{
			var missions = rules.reference.GetAll<MissionRef>();
			return index < missions.Count && rules.gameState.PlayerData.CompletedMissions.Contains(missions[index].id);
		}
	}

	/// <summary>
	/// Win the first mission; the assault weapon is then given.
	/// </summary>
	public class TutorialStep_FirstMission : TutorialStep
	{
		public override string textId { get { return "LID_TUTORIAL_FIRST_MISSION"; } }
		public override TutorialData.Step completes { get { return TutorialData.Step.After_Mission_001_WithAssault; } }

		public override bool IsDone(PlayRules rules)
		{
			return IsMissionCompleted(rules, 0);
		}
	}

	/// <summary>
	/// Win the third mission; the weapon upgrade is then shown.
	/// </summary>
	public class TutorialStep_ThirdMission : TutorialStep
	{
		public override string textId { get { return "LID_TUTORIAL_THIRD_MISSION"; } }
		public override TutorialData.Step completes { get { return TutorialData.Step.After_Mission_003_WithUpgrade; } }

		public override bool IsDone(PlayRules rules)
		{
			return IsMissionCompleted(rules, 2);
		}
	}

	/// <summary>
	/// Upgrade the base with the tutorial's base upgrade.
	/// </summary>
	public class TutorialStep_BaseUpgrade : TutorialStep
	{
		public override string textId { get { return "LID_TUTORIAL_BASE_UPGRADE"; } }
		public override TutorialData.Step completes { get { return TutorialData.Step.BaseWithUpgrade; } }

		public override bool IsDone(PlayRules rules)
		{
			var inventory = rules.gameState.Inventory;
			var upgrades = inventory.GetUpgrades(inventory.GetEquippedBaseUnitSet() ?? string.Empty);
			var upgrade = PlayRulesTutorial.GetBaseUpgradeRef(rules.reference);
			return upgrades != null && upgrades.ContainsValue(upgrade.id);
		}
	}
}
