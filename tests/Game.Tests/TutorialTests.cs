/*
 * Exercises the tutorial services on a booted game: the step sequence and its HUD text, and the
 * cheat that completes everything and restarts the game after the server's reply. It also covers
 * PlayTutorial.SetStep's local effects and the command it sends, and contextual hints tied to a
 * mission and to the HUD's life. Steps advance only while GameStarted is set, and the server's
 * copy of the step follows the local one through Cmd_setTutorialStep.
 */
using System.Linq;
using Services;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.StringInterning;

namespace Game.Tests
{
	public class TutorialTests : EngineTest
	{
		/// <summary>
		/// Each test gets a freshly booted game with two frames run, so the tutorial starts at its
		/// first step.
		/// </summary>
		public TutorialTests()
		{
			BootGame();
			Engine.RunFrames(2);
		}

		private static TutorialHUD StartHUD()
		{
			// The HUD registers with the tutorial during the frame run after it is made.
			var hud = Object.Instantiate(Resources.Load<TutorialHUD>("GUI/Common/Prefabs/TutorialHUD"));
			Engine.RunFrame();
			return hud;
		}

		private static string Shown(TutorialHUD hud)
		{
			// Returns null while the message is hidden, and the label text, which may be empty,
			// while it shows.
			return hud.Message.gameObject.activeSelf ? hud.Message.Label.text : null;
		}

		private static TutorialData.Step ServerStep
		{
			get { return Env.cgs.state.TutorialData.step; }
		}

		[Fact]
		public void Tutorial_StepsAdvanceOnceTheGameHasStartedAndShutDownWhenNoneRemains()
		{
			var tutorial = Env.tutorial;
			Assert.Equal(typeof(TutorialStep_FirstMission), tutorial.CurrentStepType);
			Assert.True(TutorialProps.InProgress);
			var hud = StartHUD();
			Assert.Same(hud, tutorial.hud);
			Assert.Equal("Win your first mission.", Shown(hud));

			// With GameStarted cleared, a won first mission is recorded but the step does not
			// advance; it advances within three frames of the flag being set again.
			Env.flags.Reset(EnvFlags.GameStarted);
			Env.play.rules.gameState.LastPlayedMissionID = "mission_harbor_arrival";
			PrototypeGame.Mission = new Mission { Ref = Env.play.reference.Get<MissionRef>("mission_harbor_arrival") };
			Env.play.FinishMission(true, false, 0f);
			Engine.RunFrames(3);
			Assert.Contains("mission_harbor_arrival", Env.play.rules.gameState.PlayerData.CompletedMissions);
			Assert.Equal(typeof(TutorialStep_FirstMission), tutorial.CurrentStepType);

			Env.flags.Set(EnvFlags.GameStarted);
			Engine.RunFrames(3);
			Assert.Equal(typeof(TutorialStep_ThirdMission), tutorial.CurrentStepType);
			Assert.Equal("Win the third mission.", Shown(hud));
			Assert.Equal(TutorialData.Step.After_Mission_001_WithAssault, ServerStep);

			// Restart begins again from the first step; Continue resumes after the step reached.
			tutorial.Restart();
			Assert.Equal(typeof(TutorialStep_FirstMission), tutorial.CurrentStepType);
			Assert.Equal("Win your first mission.", Shown(hud));
			tutorial.Continue();
			Assert.Equal(typeof(TutorialStep_ThirdMission), tutorial.CurrentStepType);

			// A local step past every tutorial step leaves nothing to continue to: the HUD message
			// hides at once, and on the next frame Env.tutorial is cleared and the service
			// stopped.
			Env.play.rules.gameState.TutorialData.step = TutorialData.Step.BaseWithUpgrade;
			tutorial.Continue();
			Assert.Null(tutorial.CurrentStepType);
			Assert.Null(Shown(hud));
			Engine.RunFrame();
			Assert.Null(Env.tutorial);
			Assert.False(TutorialProps.InProgress);
			Assert.Equal(SrvState.Stoped, tutorial.srvState);

			// Shut down, it no longer follows the HUD.
			Object.Destroy(hud.gameObject);
			Engine.RunFrame();
			// The stopped service keeps its last HUD reference after the HUD is destroyed.
			Assert.Same(hud, tutorial.hud);
		}

		[Fact]
		public void Tutorial_CheatCompletionRecordsItsStepAndTheReplyRestartsTheGameWithTheSamePlayer()
		{
			var tutorial = Env.tutorial;
			Cmd_setTutorialStep sent = null;
			System.Type typeOnReply = null;
			// Keeps the last Cmd_setTutorialStep queued and, for that command, records the
			// tutorial's step type when its first reply arrives; the ?? keeps the first value.
			Env.netflow.CmdQueued += c =>
			{
				sent = c as Cmd_setTutorialStep ?? sent;
				if (sent == c)
					sent.OnResponse += r => typeOnReply = typeOnReply ?? tutorial.CurrentStepType;
			};
			Env.play.rules.gameState.TutorialData.step = TutorialData.Step.After_Mission_001_WithAssault;
			tutorial.Continue();

			tutorial.CheatComplete_All();
			// The cheat sets Cheat_All locally and sends it at once, but the current step does not
			// change until the reply.
			Assert.Equal(TutorialData.Step.Cheat_All, sent.parameters.step);
			Assert.Equal(TutorialData.Step.Cheat_All, Env.play.rules.gameState.TutorialData.step);
			Assert.Equal(typeof(TutorialStep_ThirdMission), tutorial.CurrentStepType);

			// Only the reply restarts the tutorial; the game then restarts, and the server keeps
			// its player, whose tutorial is done.
			var boot = Object.FindObjectOfType<Boot>();
			var server = Env.cgs;
			Engine.RunFrames(2);
			// The reply arrives within two frames, and at that moment the tutorial is back at its
			// first step.
			Assert.Equal(typeof(TutorialStep_FirstMission), typeOnReply);
			RunUntil(() => boot == null && Env.flags.Has(EnvFlags.GameStarted));
			Assert.Same(server, Env.cgs);
			Assert.Equal(TutorialData.Step.Cheat_All, Env.play.rules.gameState.TutorialData.step);
			Assert.Null(Env.tutorial);
		}

		[Fact]
		public void PlayTutorial_StepAppliesItsLocalEffectsAndSendsTheStep()
		{
			Cmd_setTutorialStep sent = null;
			// Keeps the last Cmd_setTutorialStep queued, ignoring other commands.
			Env.netflow.CmdQueued += c => sent = c as Cmd_setTutorialStep ?? sent;
			// Clears the recorded Upsight events so the Single lookups below see only this test's
			// events.
			Upsight.Reset();

			// With true, the step's local effects apply: the M4 is bought for 5000 and equipped as
			// the assault weapon, and the buy is logged both to Upsight and to game analytics.
			PlayTutorial.SetStep(Env.play.rules, TutorialData.Step.After_Mission_001_WithAssault, true);
			var m4 = Env.play.reference.Get<PlayerWeaponRef>("weapon_assault_m4");
			Assert.Same(m4, Env.play.rules.GetEquippedWeaponByType(WeaponType.Assault));
			Assert.Contains(m4, Env.player.weapons);
			var buy = Upsight.events.Single(e => e.name == "economy.weapon.buy").properties;
			Assert.Equal(5000L, buy["cost"]);
			Assert.Contains("ECO__ITEM_SOURCE store_weapon_assault_m4 Tutorial", Env.gameAnalytics.events);
			Assert.Equal(TutorialData.Step.After_Mission_001_WithAssault, sent.parameters.step);
			Engine.RunFrames(2);
			// Two frames later the server's equipped list puts the M4 first, ahead of the sniper
			// rifle.
			Assert.Equal(new[] { "weapon_assault_m4", "weapon_sniper_01" }, Env.cgs.state.Inventory.GetEquippedWeaponIds());

			// The upgrade is only logged, not applied.
			PlayTutorial.SetStep(Env.play.rules, TutorialData.Step.After_Mission_003_WithUpgrade, false);
			// With false the local step stays at its previous value, yet the new step is still
			// sent.
			Assert.Equal(TutorialData.Step.After_Mission_001_WithAssault, Env.play.rules.gameState.TutorialData.step);
			var upgrade = Upsight.events.Single(e => e.name == "economy.weapon.upgrade").properties;
			Assert.Equal("weapon_assault_m4", (string)(InternedString)upgrade["weapon"]);
			Assert.Null(Env.play.rules.gameState.Inventory.GetUpgrades("weapon_assault_m4"));
			Assert.Contains("ECO__ITEM_SOURCE store_upgrade_m4_damage_2 Tutorial upgrade_m4_damage_2 weapon_assault_m4", Env.gameAnalytics.events);
			Assert.Equal(TutorialData.Step.After_Mission_003_WithUpgrade, sent.parameters.step);
		}

		[Fact]
		public void ContextualTutorial_HintsStartWithTheMissionAreKeptWhenFinalisedAndStopWithTheHUD()
		{
			// The hints service is taken from Env before the main tutorial is shut down.
			var hints = Env.contextualTutorial;
			Env.ShutdownTutorial();
			// No sniper rifle held, so no zoom hint.
			Env.play.rules.gameState.Inventory.items.Remove("weapon_sniper_01");
			var hud = StartHUD();
			// A minimal player with a protagonist and 100 health, set as GameplayController's
			// player, gives the health-based hints something to read.
			var player = new GameObject("player").AddComponent<PlayerController>();
			player.Protagonist = player.gameObject.AddComponent<Unit>();
			player.Protagonist.destructible = player.gameObject.AddComponent<Zenmetor.Destructible.Destructible>();
			player.Protagonist.destructible.health = 100;
			GameplayController.PlayerController = player;
			try
			{
				hints.StartMission();
				// Starting a mission activates the grenade hint with an empty message; the
				// rocketeer warning then fills the text.
				Assert.IsType<ContextualTutorialStep_Grenade>(hints.GetActiveTutorial());
				Assert.Empty(Shown(hud));

				GameMessenger.Get<MessageRocketeerAimingStarted>().Send(null, Vector3.zero, true);
				Assert.Equal("A rocketeer is aiming at you: take cover!", Shown(hud));
				// Finishing the mission clears the active hint and hides the message.
				hints.FinishMission();
				Assert.Null(hints.GetActiveTutorial());
				Assert.Null(Shown(hud));

				// The rocketeer hint, done, does not come back; the medkit one waits for half health.
				hints.StartMission();
				player.Protagonist.destructible.health = 60;
				// The rocketeer warning, already shown, is ignored; an enemy shot at 60 health
				// brings the grenade hint, and one at 40 the medkit hint.
				GameMessenger.Get<MessageRocketeerAimingStarted>().Send(null, Vector3.zero, true);
				GameMessenger.Get<MessageEnemyShootToPlayer>().Send(null);
				Assert.Equal("Tap the grenade to throw it at the enemy.", Shown(hud));
				player.Protagonist.destructible.health = 40;
				GameMessenger.Get<MessageEnemyShootToPlayer>().Send(null);
				Assert.Equal("Your health is low: tap the medkit to heal.", Shown(hud));

				// Destroying the HUD stops the hints, and a new mission does not restart them.
				Object.Destroy(hud.gameObject);
				Engine.RunFrame();
				Assert.Null(hints.GetActiveTutorial());
				hints.StartMission();
				Assert.Null(hints.GetActiveTutorial());
			}
			finally
			{
				// Cleared in finally so the static player set above does not reach later tests.
				GameplayController.PlayerController = null;
			}
		}
	}
}
