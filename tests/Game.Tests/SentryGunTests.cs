/*
 * Drives whole missions through the engine harness, using shared static game state set up by
 * starting a mission from the menu. Tests act on the HUD by sending UI events and step frames with
 * RunUntil and RunFrames until a condition holds. They then check the objective, sound play counts
 * and the result dialog. The helpers must run in order: ResultDialog before any label is read, a
 * claim tap before BackToTheMenu. Lost collects the failure path shared by several missions.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.HUD;
using Zenmetor.ContractKiller3.SentryGun;
using Zenmetor.SoundManager;

namespace Game.Tests
{
	public class SentryGunTests : EngineTest
	{
		private static ObjectiveKillAll Objective
		{
			// The cast throws if the running mission's objective is not a kill-all one, so only
			// kill-all tests use this.
			get { return (ObjectiveKillAll)GameplayController.ObjectiveController.Objective; }
		}

		private static int Played(string sound)
		{
			// A single reading means little; the tests compare two readings, or check for zero, to
			// see what played in between.
			return ((SoundEffect)SoundManager.Instance.GetEffect(sound)).playCount;
		}

		private static ResultPVEDialog ResultDialog()
		{
			// Waits until the dialog exists, then lets 40 more frames run before looking it up
			// again, so tests read its labels only after that pause.
			RunUntil(() => UnityEngine.Object.FindObjectOfType<ResultPVEDialog>() != null);
			Engine.RunFrames(40);
			return UnityEngine.Object.FindObjectOfType<ResultPVEDialog>();
		}

		private static void BackToTheMenu()
		{
			// ScreensManager.Instance appears only once the menu has loaded; the scene name is
			// then asserted.
			RunUntil(() => ScreensManager.Instance != null);
			Assert.Equal("Menu", Application.loadedLevelName);
		}

		[Fact]
		public void Sparks_WithNoMountPoint_EndInTheirTime()
		{
			var sparks = new GameObject("turret").AddComponent<SentryGunSparks>();
			// The frame lets the new component start before EnableEffects is called on it.
			Engine.RunFrame();
			bool ended = false;
			sparks.EnableEffects(0.2f, () => ended = true);
			// Six frames must cover the 0.2-second span at the harness's frame step, and the
			// callback must have fired by then.
			Engine.RunFrames(6);
			Assert.True(ended);
		}

		[Fact]
		public void KillAll_ANewPlayerStartsMissionOneArmedWithBothInitialWeapons_AimsAndFiresThroughTheHUDRoomByRoom_WinsTheM4_ThenTheMenu()
		{
			// Clears the recorded analytics events so the Single lookup near the end sees only
			// this mission's cash event.
			Upsight.Reset();
			StartMissionFromTheMenu("mission_harbor_arrival");
			Assert.Equal("mission_harbor_arrival", Env.play.rules.gameState.ActiveMissionID);
			Assert.Equal(new[] { "weapon_assault_02", "weapon_sniper_01" }, Env.cgs.state.Inventory.equippedWeapons);
			var rooms = Level.Instance.Rooms;
			PlayerController player = GameplayController.PlayerController;
			var hud = player.GetComponentInChildren<HUDController>();
			GameObject fire = hud.transform.Find("Fire").gameObject;
			Transform view = player.PlayerCameraController.Camera.transform;
			Engine.RunFrame();
			// The assault rifle in hand, its scope and barrel on it (80, and 10 each); the switch
			// button takes the sniper rifle and back.
			PlayerWeapon rifle = ((PlayerUnit)player.Protagonist).weaponBehaviour.weapon;
			Assert.Equal("weapon_assault_02", rifle.name);
			Assert.Equal(100L, Env.play.GetPower(Env.player.GetWeapon("weapon_assault_02")));
			UICamera.Notify(hud.transform.Find("Switch").gameObject, "OnClick", null);
			Assert.Equal("weapon_sniper_01", ((PlayerUnit)player.Protagonist).weaponBehaviour.weapon.name);
			UICamera.Notify(hud.transform.Find("Switch").gameObject, "OnClick", null);
			Assert.Same(rifle, ((PlayerUnit)player.Protagonist).weaponBehaviour.weapon);
			// The order matters: each room lists the minigun turret first and the rocket turret
			// second, which is why rooms[1].SentryGuns[1] below is the second room's rocket
			// turret.
			Assert.All(rooms, r => Assert.Equal(new[] { "sentry_minigun", "sentry_rocket" }, r.SentryGuns.Select(g => (string)g.Ref.id)));
			Assert.All(rooms.SelectMany(r => r.SentryGuns), g => Assert.NotNull(g.transform.parent.GetComponent<SentryGunSpawnParameters>()));

			foreach (Room room in rooms)
			{
				Assert.Same(room, Level.Instance.CurrentRoom);
				// The player is placed at a room's start node, so each room after the first must
				// have been entered by killing the previous room's turrets.
				Assert.Equal(room.Nodes.Get(new NodePlayerTypeSpecification(PlayerNode.NodeType.Start)).transform.position, player.Protagonist.transform.position);
				Engine.RunFrame();
				// The awake turrets' plates show on the HUD.
				Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<UnitPlate>().Count(p => p.transform.parent == HUDController.PlatesUICamera.transform && p.transform.localScale.x > 0));
				foreach (SentryGunUnit gun in room.SentryGuns)
				{
					// A drag across the HUD turns the view onto the turret.
					Vector3 to = gun.transform.position - view.position;
					// The x delta is the yaw gap in degrees times 10, with no vertical part. For
					// example, a turret 90 degrees to the right of the view gives atan2 difference
					// pi/2, so 90 degrees and a drag of 900.
					UICamera.Notify(hud.gameObject, "OnDrag", new Vector2(10 * Mathf.Rad2Deg * (Mathf.Atan2(to.x, to.z) - Mathf.Atan2(view.forward.x, view.forward.z)), 0));
					// The fire control held until the turret falls or the rifle cannot shoot (an empty
					// clip reloading, overheated); let go and pressed again once it can.
					while (!gun.destructible.IsDestroyed)
					{
						UICamera.Notify(fire, "OnPress", true);
						// The loop ends on either condition, so a reload or overheat releases the
						// button instead of holding it uselessly.
						RunUntil(() => gun.destructible.IsDestroyed || !rifle.CheckShotAbility());
						UICamera.Notify(fire, "OnPress", false);
						RunUntil(() => rifle.CheckShotAbility());
					}
				}
			}
			// Four kills: two rooms with two turrets each.
			Assert.Equal(ObjectiveResult.Success, Objective.Result);
			Assert.Equal(4, Objective.EnemiesKilled);
			Assert.True(player.Protagonist.destructible.health > 0);
			// The last turret dies in its sparks, shown one by one.
			Engine.RunFrames(30);
			// The last turret killed is the second room's rocket turret; its two particle systems
			// show the sparks.
			Assert.Equal(2, rooms[1].SentryGuns[1].GetComponentsInChildren<ParticleSystem>().Length);

			var dialog = ResultDialog();
			Assert.Equal("Victory", dialog.Title.label.text);
			Assert.Equal("4", dialog.ValueKilled.label.text);
			UICamera.Notify(dialog.ClaimButton, "OnClick", null);
			// One frame lets the reward dialog appear after the claim, before it is tapped.
			Engine.RunFrame();
			DialogTests.Tap(UnityEngine.Object.FindObjectOfType<MissionRewardDialog>(), "ClaimButton");
			BackToTheMenu();
			Assert.Contains("mission_harbor_arrival", Env.play.rules.gameState.PlayerData.CompletedMissions);
			// The mission's income counts as the mission's; the tutorial then gives the M4 in the
			// assault rifle's place, on both sides.
			Assert.Equal("mission", Upsight.events.Single(e => e.name == "economy.cash.earn").properties["type"]);
			Assert.Null(Env.play.rules.gameState.ActiveMissionID);
			// The M4 reaches the cgs state only after some frames; once it does, the game state
			// and the cgs state must agree.
			RunUntil(() => Env.cgs.state.Inventory.equippedWeapons.Contains("weapon_assault_m4"));
			Assert.Equal(new[] { "weapon_assault_m4", "weapon_sniper_01" }, Env.play.rules.gameState.Inventory.equippedWeapons);
			Assert.Equal(new[] { "weapon_assault_m4", "weapon_sniper_01" }, Env.cgs.state.Inventory.equippedWeapons);
		}

		[Fact]
		public void KillAll_TheTurretsWakeTurnAndFireUntilThePlayersBaseHealthIsGone_AndTheMissionIsLost()
		{
			StartMissionFromTheMenu("mission_harbor_arrival");
			var rooms = Level.Instance.Rooms;
			Transform player = GameplayController.PlayerController.Protagonist.transform;
			// A new player's starter base gives its first level of health.
			Assert.Equal(50f, GameplayController.PlayerController.Protagonist.destructible.health);
			// Only the first room is active at the start.
			Assert.Equal(new[] { true, false }, rooms.Select(r => r.gameObject.activeSelf));

			// No input is sent, so the turrets alone end the mission.
			RunUntil(() => Objective.Result != ObjectiveResult.None);
			Assert.Equal(ObjectiveResult.Failure, Objective.Result);
			Assert.True(GameplayController.PlayerController.Protagonist.destructible.health <= 0);
			// A dot product above 0.99 means each first-room turret faces the player within about
			// 8 degrees.
			Assert.All(rooms[0].SentryGuns, g => Assert.True(Vector3.Dot(g.transform.forward, (player.position - g.transform.position).normalized) > 0.99f));
			// Two activations match the first room's two turrets; the sleeping second room adds
			// none.
			Assert.True(Played("sentry_minigun_shot") > 0 && Played("sentry_activate") == 2 && Played("sentry_spin_up") > 0);
			// The second room's turrets sleep.
			Assert.All(rooms[1].SentryGuns, g => Assert.Equal(Quaternion.identity, g.transform.rotation));

			// Once the mission has its result the turrets fall silent.
			int shots = Played("sentry_minigun_shot") + Played("sentry_rocket_shot");
			var dialog = ResultDialog();
			Assert.Equal(shots, Played("sentry_minigun_shot") + Played("sentry_rocket_shot"));
			Assert.Equal("Defeat", dialog.Title.label.text);
			Assert.Equal("0", dialog.ValueKilled.label.text);
			UICamera.Notify(dialog.ClaimButton, "OnClick", null);
			BackToTheMenu();
			// A lost mission is not recorded as completed.
			Assert.Empty(Env.play.rules.gameState.PlayerData.CompletedMissions);
		}

		/// <summary>
		/// The turrets fire until the player falls: the mission, whatever its objective, is lost.
		/// </summary>
		private static ResultPVEDialog Lost()
		{
			// Reads the objective without casting, so this works for any objective type.
			RunUntil(() => GameplayController.ObjectiveController.Objective.Result != ObjectiveResult.None);
			Assert.Equal(ObjectiveResult.Failure, GameplayController.ObjectiveController.Objective.Result);
			Assert.True(GameplayController.PlayerController.Protagonist.destructible.health <= 0);
			var dialog = ResultDialog();
			Assert.Equal("Defeat", dialog.Title.label.text);
			return dialog;
		}

		[Fact]
		public void PlantBomb_TheTurretsKillThePlayer_TheMissionIsLost_ThenTheMenu()
		{
			StartMissionFromTheMenu("mission_harbor_docks");
			var dialog = Lost();
			// Zero bombs were planted because the test never acts.
			Assert.Equal("Only 0 bombs planted", dialog.ObjectiveLabel.label.text);
			UICamera.Notify(dialog.ClaimButton, "OnClick", null);
			BackToTheMenu();
		}

		[Fact]
		public void Trial_ItsWinAndItsLossNameTheBossInTheirDialogs_ThenTheMenu()
		{
			StartMissionFromTheMenu("mission_trial_sniper");
			// The project's rooms hold no boss: the objective gets the success a headshot on him gives.
			GameplayController.ObjectiveController.Objective.Result = ObjectiveResult.Success;
			var dialog = ResultDialog();
			Assert.Equal("Victory", dialog.Title.label.text);
			Assert.Equal("Dock Sniper", dialog.Name.label.text);
			Assert.Equal("Dock Sniper eliminated with a headshot", dialog.ObjectiveLabel.label.text);
			UICamera.Notify(dialog.ClaimButton, "OnClick", null);
			BackToTheMenu();

			// The second run starts from the menu through Env.play directly, so it must wait for
			// gameplay and for the loading screen to close itself.
			Env.play.StartMission("mission_trial_sniper");
			RunUntil(() => GameplayController.Present && !LoadingScreen.IsShown);
			dialog = Lost();
			Assert.Equal("Dock Sniper escaped", dialog.ObjectiveLabel.label.text);
			UICamera.Notify(dialog.ClaimButton, "OnClick", null);
			BackToTheMenu();
		}
	}
}
