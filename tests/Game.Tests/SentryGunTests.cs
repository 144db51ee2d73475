using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.SentryGun;
using Zenmetor.Destructible;
using Zenmetor.SoundManager;

namespace Game.Tests
{
	public class SentryGunTests : EngineTest
	{
		/// <summary>
		/// mission_harbor_arrival loaded from the menu, as the loader builds it.
		/// </summary>
		private void LoadHarborArrival()
		{
			BootGameWithAllScenes();
			RunUntil(() => ScreensManager.Instance != null);
			Env.play.rules.gameState.LastPlayedMissionID = "mission_harbor_arrival";
			PrototypeGame.Mission = new Mission { Ref = Env.play.reference.Get<MissionRef>("mission_harbor_arrival") };
			LevelLoader.Load();
			RunUntil(() => GameplayController.Present && !LoadingScreen.IsShown);
		}

		private static ObjectiveKillAll Objective
		{
			get { return (ObjectiveKillAll)GameplayController.ObjectiveController.Objective; }
		}

		private static int Played(string sound)
		{
			return ((SoundEffect)SoundManager.Instance.GetEffect(sound)).playCount;
		}

		private static ResultPVEDialog ResultDialog()
		{
			RunUntil(() => UnityEngine.Object.FindObjectOfType<ResultPVEDialog>() != null);
			Engine.RunFrames(40);
			return UnityEngine.Object.FindObjectOfType<ResultPVEDialog>();
		}

		[Fact]
		public void KillAll_ThePlayersShotsDestroyTheTurretsRoomByRoom_AndTheResultCountsTheKills()
		{
			LoadHarborArrival();
			var rooms = Level.Instance.Rooms;
			Transform player = GameplayController.PlayerController.Protagonist.transform;
			Assert.All(rooms, r => Assert.Equal(new[] { "sentry_minigun", "sentry_rocket" }, r.SentryGuns.Select(g => (string)g.Ref.id)));
			Assert.All(rooms.SelectMany(r => r.SentryGuns), g => Assert.NotNull(g.transform.parent.GetComponent<SentryGunSpawnParameters>()));

			foreach (Room room in rooms)
			{
				Assert.Same(room, Level.Instance.CurrentRoom);
				Assert.Equal(room.Nodes.Get(new NodePlayerTypeSpecification(PlayerNode.NodeType.Start)).transform.position, player.position);
				foreach (SentryGunUnit gun in room.SentryGuns)
				{
					// The player's aim at the turret from the Start node, and the damage call the
					// player's weapon makes on what its shot hits (an M4 pellet).
					RaycastHit hit;
					while (!gun.destructible.IsDestroyed)
					{
						Assert.True(Physics.Raycast(player.position, gun.transform.position - player.position, out hit, 100f));
						var hitable = hit.collider.GetComponent<Hitable>();
						Assert.Same(gun.destructible, hitable.destructible);
						hitable.destructible.ReceiveDamage(this, new ProjectileDamageDescription(20, 1, 0.5f, 1, false, false, hit.point - player.position, hit.point, 1, null), hitable);
					}
				}
			}
			Assert.Equal(ObjectiveResult.Success, Objective.Result);
			Assert.Equal(4, Objective.EnemiesKilled);
			// The last turret dies in its sparks, shown one by one.
			Engine.RunFrames(30);
			Assert.Equal(2, rooms[1].SentryGuns[1].GetComponentsInChildren<ParticleSystem>().Length);

			var dialog = ResultDialog();
			Assert.Equal("Victory", dialog.Title.label.text);
			Assert.Equal("4", dialog.ValueKilled.label.text);
			UICamera.Notify(dialog.ClaimButton, "OnClick", null);
			Engine.RunFrame();
			DialogTests.Tap(UnityEngine.Object.FindObjectOfType<MissionRewardDialog>(), "ClaimButton");
			Assert.Contains("mission_harbor_arrival", Env.play.rules.gameState.PlayerData.CompletedMissions);
		}

		[Fact]
		public void KillAll_TheTurretsWakeTurnAndFireUntilThePlayerIsDestroyed_AndTheMissionIsLost()
		{
			LoadHarborArrival();
			var rooms = Level.Instance.Rooms;
			Transform player = GameplayController.PlayerController.Protagonist.transform;
			Assert.Equal(new[] { true, false }, rooms.Select(r => r.gameObject.activeSelf));

			RunUntil(() => Objective.Result != ObjectiveResult.None);
			Assert.Equal(ObjectiveResult.Failure, Objective.Result);
			Assert.True(GameplayController.PlayerController.Protagonist.destructible.health <= 0);
			Assert.All(rooms[0].SentryGuns, g => Assert.True(Vector3.Dot(g.transform.forward, (player.position - g.transform.position).normalized) > 0.99f));
			Assert.True(Played("sentry_minigun_shot") > 0 && Played("sentry_activate") == 2 && Played("sentry_spin_up") > 0);
			// The second room's turrets sleep.
			Assert.All(rooms[1].SentryGuns, g => Assert.Equal(Quaternion.identity, g.transform.rotation));

			// Once the mission has its result the turrets fall silent.
			int shots = Played("sentry_minigun_shot") + Played("sentry_rocket_shot");
			var dialog = ResultDialog();
			Assert.Equal(shots, Played("sentry_minigun_shot") + Played("sentry_rocket_shot"));
			Assert.Equal("Defeat", dialog.Title.label.text);
			Assert.Equal("0", dialog.ValueKilled.label.text);
		}
	}
}
