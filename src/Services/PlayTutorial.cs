/*
 * Applies a tutorial step on both the client and the server. SetStep optionally passes the step to
 * the rules and runs the step's local effects at once. It then sends the step to the server and
 * runs post-step effects when the reply comes. Most local effects report to analytics the scripted
 * purchase or upgrade tied to the step.
 */
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Game.Server;

namespace Services
{
	public static class PlayTutorial
	{
		/// <summary>
		/// With invokeRules false, rules.SetTutorialStep is skipped, but the local effects and the
		/// server command still run.
		/// </summary>
		public static void SetStep(PlayRules rules, TutorialData.Step tutorialStep, bool invokeRules)
		{
			if (invokeRules) {
				rules.SetTutorialStep(tutorialStep);
			}

			SetPreStepLocal(tutorialStep);

			var prms = new Cmd_setTutorialStep.Request.Parameters();
			prms.step = tutorialStep;
			// The reply body is ignored; post-step effects run only once some response arrives.
			Env.cgs.SendCmd_setTutorialStep(prms, (Cmd_setTutorialStep.Response _) => { SetPostStepLocal(tutorialStep); });
		}

		public static void SetPreStepLocal(TutorialData.Step tutorialStep)
		{
			// Steps without a case here have no local pre-step effect.
			switch (tutorialStep)
			{
				case TutorialData.Step.After_Mission_001_WithAssault:
					After_Mission_001_WithAssault();
				break;
				case TutorialData.Step.After_Mission_003_WithUpgrade:
					After_Mission_003_WithUpgrade();
				break;
				case TutorialData.Step.BaseWithUpgrade:
					BaseWithUpgrade();
				break;
			}
		}

		public static void SetPostStepLocal(TutorialData.Step tutorialStep)
		{
			// Both cheat steps restart the tutorial and the game; every other step does nothing
			// after the reply.
			switch (tutorialStep)
			{
				case TutorialData.Step.Cheat_BeforePVP:
				case TutorialData.Step.Cheat_All:
					Cheat();
					break;
			}
		}

		private static void After_Mission_001_WithAssault()
		{			
			// The assault weapon is reported as bought with its main price currency, and then the
			// equipped assault weapon is added to the player.
			string weaponID = PlayRulesTutorial.GetAssaultWeaponId(Env.play.rules.reference);
			StoreItemRef weaponStoreItemRef = Env.play.rules.GetStoreItemOf(weaponID);
			string currencyId = weaponStoreItemRef.GetMainPriceCurrency();
			long weaponPrice = PlayRules.GetPrice(weaponStoreItemRef, currencyId);
			Env.upsight.analytic.ECONOMY__CONSUME_CURRENCY(currencyId, weaponPrice, weaponId: weaponID);
			Env.upsight.analytic.ECONOMY__BUY_WEAPON(weaponStoreItemRef, currencyId, weaponPrice);
			AddWeapon(WeaponType.Assault);
			
			Env.gameAnalytics.ECO__ITEM_SOURCE(weaponStoreItemRef,EventSource.Tutorial);
		}

		private static void After_Mission_003_WithUpgrade()
		{
			PlayerWeaponRef weapon = PlayRulesTutorial.GetWeaponForUpgradeRef(Env.play.reference);
			WeaponUpgradeRef weaponUpgrade = PlayRulesTutorial.GetWeaponUpgradeRef(Env.play.reference);
			StoreItemRef weaponUpgradeStoreItemRef = Env.play.rules.GetStoreItemForWeaponUpgrade(weapon, weaponUpgrade);
			CurrencyRef currencyRef = Env.play.rules.GetCurrencyRules().GetSCCurrency();
			long weaponUpgradePrice = PlayRules.GetPrice(weaponUpgradeStoreItemRef, currencyRef.id);
			// The analytics id joins the weapon and upgrade ids, e.g. "w1" and "u2" give "w1_u2".
			Env.upsight.analytic.ECONOMY__CONSUME_CURRENCY(currencyRef, weaponUpgradePrice, weaponId: weapon.id + "_" + weaponUpgrade.id);
			Env.upsight.analytic.ECONOMY__WEAPON_UPGRADE(weaponUpgrade, currencyRef.id, weaponUpgradePrice, weapon);
			Env.gameAnalytics.ECO__ITEM_SOURCE(weaponUpgradeStoreItemRef,EventSource.Tutorial,null,weaponUpgrade,weapon);
		}

		private static void BaseWithUpgrade()
		{
			BaseUpgradeRef baseUpgrade = PlayRulesTutorial.GetBaseUpgradeRef(Env.play.rules.reference);
			StoreItemRef baseUpgradeStoreItemRef = Env.play.rules.GetStoreItemOf(baseUpgrade.id);
			// Base upgrades are priced in the currency GetTCCurrency returns, while the weapon
			// upgrade above uses GetSCCurrency.
			CurrencyRef currencyRef = Env.play.rules.GetCurrencyRules().GetTCCurrency();
			long baseUpgradePrice = PlayRules.GetPrice(baseUpgradeStoreItemRef, currencyRef.id);
			Env.upsight.analytic.ECONOMY__CONSUME_CURRENCY(currencyRef, baseUpgradePrice, weaponId: baseUpgrade.id);
			Env.upsight.analytic.ECONOMY__BASE_UPGRADE(baseUpgrade, currencyRef.id, baseUpgradePrice);
			Env.gameAnalytics.ECO__ITEM_SOURCE(baseUpgradeStoreItemRef,EventSource.Tutorial);
		}

		private static void Cheat()
		{
			Env.tutorial.Restart();
			// The environment restarts only after FlushOperationsQueue invokes this callback.
			Env.netflow.FlushOperationsQueue(() =>
			{
				Env.Restart();
			});
		}

		private static void ClearWeapons()
		{
			Env.player.ClearWeapons();
		}

		private static void AddWeapon(WeaponType weaponType)
		{
			// Adds the weapon that the rules report as equipped for that type, not a fixed id.
			Env.player.AddWeapon(Env.play.reference, Env.play.rules.GetEquippedWeaponByType(weaponType));
		}

		private static void AddWeaponUpgrade(PlayerWeaponRef weapon, WeaponUpgradeRef upgradeRef)
		{
			GameMessenger.Get<MessageWeaponUpgradeBought>().Send(weapon, upgradeRef);
		}

		private static void AddBaseUpgrade(BaseUpgradeRef upgradeRef)
		{
		}

		private static void AddAllEquipedWeapons()
		{
			// Each equipped weapon id is resolved to its WeaponRef and added to the player one by
			// one.
			foreach (var weaponId in Env.play.rules.gameState.Inventory.GetEquippedWeaponIds())
			{
				Env.player.AddWeapon(Env.play.reference, Env.play.reference.Get<WeaponRef>(weaponId));
			}
		}
	}
}
