/*
 * Checks the player's weapon and the HUD pieces around it. The first class arms weapons on bare
 * GameObjects from catalogue descriptors, builds damageable targets, and turns three game messages
 * into log lines through a subscriber. The second class loads a real mission and drives its HUD
 * through UICamera notifications. Time moves only through Engine.RunFrames, and the timings traced
 * below count a frame as 0.05 s. The player controller, mission and plates camera are statics, so
 * tests set them and clear them on dispose.
 */
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.Game.Server;
using UnityEngine;
using Xunit;
using Zenmetor.Actor;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.HUD;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.SentryGun;
using Zenmetor.Destructible;
using Zenmetor.SoundManager;

namespace Game.Tests
{
	public class PlayerWeaponHudTests : EngineTest, System.IDisposable
	{
		/// <summary>
		/// Turns each subscribed message into a short line in log, so a test can assert what was
		/// sent and in what order.
		/// </summary>
		private class Recorder : Message.ISubscriber, MessageAccuracyDataSetChanged.ISubscriber, MessageAmmoChanged.ISubscriber,
			MessageMissileFinishedFlight.ISubscriber
		{
			public readonly List<string> log = new List<string>();
			public void OnAccuracyDataSetChanged(AccuracyDataSet accuracy) { log.Add("accuracy " + accuracy.dispersion); }
			public void OnAmmoChanged(AmmoWeapon weapon, int ammo, int capacity) { log.Add("ammo " + ammo + "/" + capacity); }
			public void OnMissileFinishedFlight(ThrowableObject missile, bool isPlayers) { log.Add("missile finished"); }
		}

		private readonly Recorder _recorder = new Recorder();

		/// <summary>
		/// The main-tagged camera and the PlayerController are created before anything is armed,
		/// because armed weapons are parented to that controller, as the first test checks.
		/// </summary>
		public PlayerWeaponHudTests()
		{
			BootGame();
			Engine.RunFrames(2);
			var camera = new GameObject("camera").AddComponent<Camera>();
			camera.gameObject.tag = "MainCamera";
			GameplayController.PlayerController = new GameObject("controller").AddComponent<PlayerController>();
			Engine.RunFrame();
			GameMessenger.Get<MessageAccuracyDataSetChanged>().Subscribe(_recorder);
			GameMessenger.Get<MessageAmmoChanged>().Subscribe(_recorder);
			GameMessenger.Get<MessageMissileFinishedFlight>().Subscribe(_recorder);
		}

		/// <summary>
		/// Unsubscribes the recorder and clears the statics the tests set. The unqualified Dispose
		/// call cannot reach this explicit interface implementation, so it runs the Dispose the
		/// class inherits.
		/// </summary>
		void System.IDisposable.Dispose()
		{
			GameMessenger.UnsubscribeFromAll(_recorder);
			GameplayController.PlayerController = null;
			PrototypeGame.Mission = null;
			HUDController.PlatesUICamera = null;
			Dispose();
		}

		/// <summary>
		/// Buys the M4 through the store only when it is missing, so repeated calls do not add it
		/// twice. With evolved set, it applies the tier 2 evolution upgrade before the descriptor
		/// is read.
		/// </summary>
		private static PlayerWeaponDescriptor M4(bool evolved)
		{
			if (!Env.play.rules.gameState.Inventory.HasItem("weapon_assault_m4"))
				Env.play.rules.AddStoreItem(Env.play.reference.Get<StoreItemRef>("store_weapon_assault_m4"), false, false, EventSource.Store, null);
			if (evolved)
				Env.play.rules.gameState.Inventory.ChangeUpgrade("weapon_assault_m4", UpgradeType.weapon_parameter_evolution_tier, "upgrade_m4_evolution_2");
			return Env.player.GetWeapon("weapon_assault_m4");
		}

		/// <summary>
		/// Builds a weapon of type T on a new object with a child named fire and an Animation, and
		/// applies the descriptor only after those parts are in place.
		/// </summary>
		private static T Arm<T>(PlayerWeaponDescriptor descriptor) where T : PlayerWeapon
		{
			var go = new GameObject("m4");
			new GameObject("fire").transform.parent = go.transform;
			var weapon = go.AddComponent<T>();
			weapon.weaponAnimatedObject = go.AddComponent<Animation>();
			weapon.SetDescriptor(descriptor);
			return weapon;
		}

		/// <summary>
		/// A 2 x 2 x 2 box target with 10000 health and the given robot shield, reached through its
		/// Hitable and DestructibleActor. Its high health keeps it alive through every shot below.
		/// </summary>
		internal static Destructible Target(Vector3 position, float shield)
		{
			var go = new GameObject("target");
			go.transform.position = position;
			go.AddComponent<BoxCollider>().size = 2 * Vector3.one;
			var destructible = go.AddComponent<Destructible>();
			destructible.health = 10000;
			destructible.RobotShieldMax = destructible.RobotShieldCur = shield;
			go.AddComponent<Hitable>().destructible = destructible;
			go.AddComponent<DestructibleActor>().destructible = destructible;
			return destructible;
		}

		[Fact]
		public void Weapon_IsSetUpFromTheCataloguesDescriptor()
		{
			var weapon = Arm<PlayerWeapon>(M4(false));

			Assert.Equal(0.1f, weapon.shotInterval, 4);
			Assert.Equal(1f, weapon.fireRateUpgradeCoeff);
			Assert.Equal(2, weapon.bulletsPerShot);
			Assert.Equal(3, weapon.bulletsInBurst);
			Assert.Equal(30, weapon.ammoCapacity);
			Assert.Equal(0.05f, weapon.dispersion);
			Assert.True(weapon.have_scope);
			Assert.Same(GameplayController.PlayerController.transform, weapon.transform.parent);
			Assert.Equal(LayerMask.NameToLayer("Ally"), weapon.gameObject.layer);
			Assert.False(weapon.HudIcon.activeSelf);
			Assert.False(weapon.HudScope.activeSelf);
			Assert.NotNull(weapon.HudScope.GetComponentInChildren<HUDTelescopicSlider>(true));
			Assert.NotNull(weapon.GetComponent<PlayerWeaponTransparencyController>());
			var scope = weapon.HudScope.GetComponent<ShootingScopeBehaviour>();
			Assert.Equal(FireType.burst, scope.fireType);

			// Shooting reaches the scope only after a zoom view change has finished; once it has,
			// the scope reports shooting.
			weapon.SetShootingState(true);
			Assert.False(scope.shooting);
			weapon.OnViewChangeFinished(ViewType.FirstPersonZooming);
			weapon.SetShootingState(true);
			Assert.True(scope.shooting);

			// A new descriptor's scope takes the old one's place among the handlers.
			weapon.SetDescriptor(M4(false));
			Assert.Single(weapon.SetShooting.GetInvocationList());
		}

		[Fact]
		public void Heat_RisesWhileShooting_OverheatsAtTheLimit_AndStaysLockedUntilCooledToZero()
		{
			var weapon = Arm<PlayerWeapon>(M4(false));
			Assert.True(weapon.CheckPossibilityForStartShot());

			// 40 frames of shooting make 2 s of heat. 41 more frames would make 4.05 s, but heat
			// stops at the 4 s limit, where the weapon overheats and cannot shoot.
			weapon.SetShootingState(true);
			Engine.RunFrames(40);
			Assert.Equal(2f, weapon.currentHeatTime, 1);
			Assert.False(weapon.IsOverheated());
			Engine.RunFrames(41);
			Assert.Equal(4f, weapon.currentHeatTime);
			Assert.True(weapon.IsOverheated());
			Assert.False(weapon.CheckShotAbility());

			// Cooling runs at 2 per second, so 30 frames take 4 down to 1. The weapon stays locked
			// until heat reaches zero, which 12 more frames do, and then it unlocks.
			weapon.SetShootingState(false);
			Engine.RunFrames(30);
			Assert.Equal(1f, weapon.currentHeatTime, 1);
			Assert.True(weapon.IsOverheated());
			Engine.RunFrames(12);
			Assert.Equal(0f, weapon.currentHeatTime);
			Assert.False(weapon.IsOverheated());
			Assert.True(weapon.CheckPossibilityForStartShot());
		}

		[Fact]
		public void Shot_SplitsDamageOverPellets_CritsOncePerCooldown_NothingBeyond1000()
		{
			var weapon = Arm<PlayerWeapon>(M4(false));
			var target = Target(new Vector3(0, 0, 10), 0);
			// The fixed seed makes the spread and crit rolls repeat from run to run.
			Random.InitState(7);
			var drops = new List<float>();
			for (int i = 0; i < 20; i++)
			{
				float before = target.health;
				weapon.MakeShot(Vector3.forward, 1f);
				drops.Add(before - target.health);
			}
			// Each shot lands near 40: 36 to 44 when plain, or 54 to 66 on a crit, which is the
			// same band times 1.5. Only one of the 20 shots crits.
			Assert.All(drops, d => Assert.True(d >= 36f && d <= 44.01f || d >= 54f && d <= 66.01f, d.ToString()));
			Assert.Equal(1, drops.Count(d => d > 50));
			// Each MakeShot uses one round out of 30, so the first two shots log 29/30 and 28/30,
			// and twenty shots leave 10.
			Assert.Equal(new[] { "ammo 29/30", "ammo 28/30" }, _recorder.log.Take(2));
			Assert.Equal(10, weapon.ammo);
			// The shoot animation speed of 10 equals one over the 0.1 s shot interval.
			Assert.Equal(10f, weapon.weaponAnimatedObject["shoot"].speed, 3);

			// 61 frames, just over 3 s, let the crit cooldown pass, so the next 20 shots again
			// hold exactly one crit.
			Engine.RunFrames(61);
			Random.InitState(7);
			drops.Clear();
			for (int i = 0; i < 20; i++)
			{
				float before = target.health;
				weapon.MakeShot(Vector3.forward, 1f);
				drops.Add(before - target.health);
			}
			Assert.Equal(1, drops.Count(d => d > 50));

			float health = target.health;
			// At 1500 units the target is beyond the 1000 limit and keeps its health.
			target.transform.position = new Vector3(0, 0, 1500);
			weapon.MakeShot(Vector3.forward, 1f);
			Assert.Equal(health, target.health);
			// The shell case sound plays a few frames after the shot.
			Engine.RunFrames(11);
			Assert.True(((SoundEffect)SoundManager.Instance.GetEffect("shell_case")).playCount > 0);
		}

		[Fact]
		public void RobotShield_TakesTheEvolvedWeaponsShieldDamage_AndShieldsTheBody()
		{
			var target = Target(new Vector3(0, 0, 10), 1000);
			var plain = Arm<PlayerWeapon>(M4(false));
			// A plain M4 does no shield damage, and the shield keeps the body from being hurt.
			plain.MakeShot(Vector3.forward, 1f);
			Assert.Equal(1000f, target.RobotShieldCur);
			Assert.Equal(10000f, target.health);

			var evolved = Arm<PlayerWeapon>(M4(true));
			Random.InitState(3);
			// Over ten shots with this seed, the evolved M4 takes off shield in steps of 15,
			// between 315 and 600 in total, still without touching health.
			for (int i = 0; i < 10; i++)
				evolved.MakeShot(Vector3.forward, 1f);
			float lost = 1000f - target.RobotShieldCur;
			Assert.InRange(lost, 315f, 600f);
			Assert.Equal(0f, lost % 15f);
			Assert.Equal(10000f, target.health);
		}

		[Fact]
		public void Zoom_SwapsTheAccuracySet_AndTellsItOnlyForTheHeldWeapon()
		{
			var weapon = Arm<PlayerWeapon>(M4(false));
			var unit = new GameObject("player").AddComponent<PlayerUnit>();
			unit.weaponBehaviour = unit.gameObject.AddComponent<PlayerWeaponBehaviour>();
			// The weapon has an owner, but that owner does not hold it yet.
			weapon.owner = unit;

			// Zooming swaps in the zoomed accuracy set (0.01 against the normal 0.05), but no
			// accuracy message goes out for a weapon that is not in hand.
			weapon.OnViewChangeFinished(ViewType.FirstPersonZooming);
			Assert.True(weapon.zoomMode);
			Assert.Equal(0.01f, weapon.Accuracy.dispersion);
			Assert.Equal(0.05f, weapon.dispersion);
			Assert.Empty(_recorder.log);

			// Once held, the weapon follows the view messages itself: leaving zoom sends the
			// normal set's 0.05, and finishing a zoom brings back 0.01.
			unit.weaponBehaviour.weapon = weapon;
			weapon.OnViewChangeStarted(ViewType.FirstPersonZooming);
			Assert.True(weapon.zoomMode);
			GameMessenger.Get<MessageViewChangeStarted>().Send(ViewType.FirstPerson);
			Assert.False(weapon.zoomMode);
			Assert.Equal(new[] { "accuracy 0.05" }, _recorder.log);
			GameMessenger.Get<MessageViewChangeFinished>().Send(ViewType.FirstPersonZooming);
			Assert.Equal(0.01f, weapon.dispersion);
			// CorrectDispersion moves between the two values, with +1 giving the normal 0.05 and
			// -1 giving the zoomed 0.01 again.
			weapon.CorrectDispersion(1f);
			Assert.Equal(0.05f, weapon.dispersion);
			weapon.CorrectDispersion(-1f);
			Assert.Equal(0.01f, weapon.dispersion);
		}

		/// <summary>
		/// A UIWidget child of parent with the given width, used for the bar's parts.
		/// </summary>
		private static UIWidget Widget(GameObject parent, int width)
		{
			var widget = new GameObject("w").AddComponent<UIWidget>();
			widget.transform.parent = parent.transform;
			widget.width = width;
			return widget;
		}

		[Fact]
		public void ShieldBar_FollowsItsActorsShield_AndHidesWithTheSwitcherAtSlot0WhenItIsGone()
		{
			var target = Target(Vector3.zero, 100);
			var other = Target(Vector3.one, 100);
			var info = new GameObject("shield").AddComponent<UnitShieldInfo>();
			info.robotColor = Color.red;
			info.Bar = info.gameObject.AddComponent<LaggingProgressBar>();
			info.Bar.slider = info.gameObject.AddComponent<UISlider>();
			info.Bar.slider.foregroundWidget = Widget(info.gameObject, 10);
			info.Bar.laggingBar = Widget(info.gameObject, 10);
			var switcher = new GameObject("switcher").AddComponent<UIPositionsSwitcher>();
			switcher.Positions = new[] { Vector3.zero, new Vector3(0, 30, 0) };
			Engine.RunFrame();

			// Init on an actor with a shield moves the switcher to slot 1, at y 30, and tints the
			// bar with robotColor.
			info.Init(target.GetComponent<DestructibleActor>(), switcher);
			Assert.Equal(1, switcher.PositionNumber);
			Assert.Equal(new Vector3(0, 30, 0), switcher.transform.localPosition);
			Assert.Equal(Color.red, info.Bar.slider.foregroundWidget.color);
			// Each hit carries 40 shield damage. Hits on the other target do not move this bar, so
			// one hit leaves 60 of 100, or 0.6, while the lagging bar still shows 1.
			var hit = new DamageDescription(0, 1, 1, 1, 0, false, false, new DamageDescription.RobotShieldDesc { damage = 40 });
			target.ReceiveDamage(this, hit);
			other.ReceiveDamage(this, hit);
			other.ReceiveDamage(this, hit);
			Assert.Equal(0.6f, info.Bar.slider.value, 4);
			Assert.Equal(1f, info.Bar.laggingValue);

			// Two more hits would take the shield below zero. The bar stops at 0, hides itself and
			// sends the switcher back to slot 0.
			target.ReceiveDamage(this, hit);
			target.ReceiveDamage(this, hit);
			Assert.Equal(0f, info.Bar.slider.value);
			Assert.False(info.gameObject.activeSelf);
			Assert.Equal(0, switcher.PositionNumber);

			// An actor without a shield hides its bar at Init and puts the switcher at slot 0,
			// even when it was at slot 1.
			var plain = Target(Vector3.zero, 0);
			var bare = new GameObject("bare").AddComponent<UnitShieldInfo>();
			switcher.SetPositionNumber(1);
			bare.Init(plain.GetComponent<DestructibleActor>(), switcher);
			Assert.False(bare.gameObject.activeSelf);
			Assert.Equal(0, switcher.PositionNumber);
		}

		/// <summary>
		/// A plate whose world point the test sets directly and which records the visibility it was
		/// last given.
		/// </summary>
		private class Plate : WorldPlate
		{
			public Vector3? point;
			public bool visible;
			protected override Vector3? GetWorldPosition() { return point; }
			protected override void OnLateUpdate(bool visible) { this.visible = visible; }
		}

		[Fact]
		public void WorldPlate_ScalesByDistanceAndFieldOfView_AndCollapsesWhenNotVisible()
		{
			// WorldPlate reads the plates UI camera and the player's camera controller, so both
			// are set before the plate's first frame.
			HUDController.PlatesUICamera = new GameObject("ui").AddComponent<Camera>();
			var view = new GameObject("view").AddComponent<PlayerCameraController>();
			view.Camera = Camera.main;
			GameplayController.PlayerController.PlayerCameraController = view;
			var plate = new GameObject("plate").AddComponent<Plate>();
			plate.point = new Vector3(0, 0, 30);
			Engine.RunFrame();
			// A point straight ahead of the camera lands at the centre, 640 x 360, with a scale of
			// 0.75 at 30 units and a field of view of 60.
			Assert.Equal(new Vector3(640, 360, 0), plate.transform.position);
			Assert.Equal(0.75f, plate.transform.localScale.x, 3);
			Assert.True(plate.visible);

			// The scale goes with one over the field of view: 0.75 * 60 / 40 = 1.125.
			Camera.main.fieldOfView = 40;
			Engine.RunFrame();
			Assert.Equal(1.125f, plate.transform.localScale.x, 3);
			// A point behind the camera collapses the plate to zero scale and reports it not
			// visible, and a null point collapses it too.
			plate.point = new Vector3(0, 0, -30);
			Engine.RunFrame();
			Assert.Equal(Vector3.zero, plate.transform.localScale);
			Assert.False(plate.visible);
			plate.point = new Vector3(0, 0, 30);
			Engine.RunFrame();
			plate.point = null;
			Engine.RunFrame();
			Assert.Equal(Vector3.zero, plate.transform.localScale);
		}

		[Fact]
		public void ChargeIndicator_BuildsADotPerChargeOfAChargingWeapon_ShowsWholeCharges_ResetsOnFire()
		{
			// The indicator stays hidden until a charging weapon reports charge.
			var indicator = new GameObject("charge").AddComponent<WeaponChargeIndicator>();
			indicator.ProgressControl = new GameObject("dots").AddComponent<NGUIControlsLibrary.ProgressDotsControl>();
			indicator.ProgressControl.DotPrefabPath = "HUD/WeaponChargePiece";
			indicator.Label = new GameObject("count").AddComponent<LabelLocalization>();
			indicator.BarWidth = 100;
			indicator.Spacing = 5;
			Engine.RunFrame();
			Assert.False(indicator.gameObject.activeSelf);

			Env.play.rules.gameState.Inventory.items.Add("weapon_sniper_dragunov");
			// The Dragunov is made owned first so that Env.player can give its descriptor.
			var dragunov = Arm<ChargingPlayerWeapon>(Env.player.GetWeapon("weapon_sniper_dragunov"));
			// The scope waits for the charges to fill: 3 at 2 a second.
			Assert.Equal(1.5f, dragunov.HudScope.GetComponent<ShootingScopeBehaviour>().startDelay);
			// A charging weapon in hand builds one dot per charge, 3 here. With a bar of 100 and a
			// spacing of 5, each dot is (100 - 2 * 5) / 3 = 30 wide, and the offset between dots
			// is 30 + 5 = 35.
			GameMessenger.Get<MessagePlayerWeaponChangeStarted>().Send(dragunov);
			var dots = indicator.ProgressControl.Dots.Cast<WeaponChargePiece>().ToList();
			Assert.Equal(3, dots.Count);
			Assert.Equal(35f, indicator.ProgressControl.Offset);
			// The marked part of a dot is 24 wide and the unmarked part 30, and SetWidth(30) keeps
			// them that way.
			Assert.Equal(new[] { 24, 30 }, new[] { dots[2].Marked.width, dots[2].Unmarked.width });
			dots[2].SetWidth(30);
			Assert.Equal(new[] { 24, 30 }, new[] { dots[2].Marked.width, dots[2].Unmarked.width });

			// A charge of 0.7 of 3 is 2.1 charges, so the label shows 2 whole charges and the
			// second dot is marked. Firing then hides the indicator and empties the label.
			GameMessenger.Get<MessageWeaponCharging>().Send(0.7f);
			Assert.True(indicator.gameObject.activeSelf);
			Assert.Equal("2", indicator.Label.nonLocalizedText);
			Assert.True(dots[1].Marked.gameObject.activeSelf);
			GameMessenger.Get<MessageInput>().Send(MessageInput.Type.Fire, true);
			Assert.False(indicator.gameObject.activeSelf);
			Assert.Equal("", indicator.Label.nonLocalizedText);

			// With the M4 in hand, firing no longer resets the indicator, so the label keeps the 3
			// that a full charge of 1 gave.
			GameMessenger.Get<MessageWeaponCharging>().Send(1f);
			GameMessenger.Get<MessagePlayerWeaponChangeStarted>().Send(Arm<PlayerWeapon>(M4(false)));
			GameMessenger.Get<MessageInput>().Send(MessageInput.Type.Fire, true);
			Assert.Equal("3", indicator.Label.nonLocalizedText);
		}

		[Fact]
		public void SwitchAndZoomButtons_ShowAsTheirMessagesSay()
		{
			// The switch button follows each visibility message in both its Visible flag and its
			// active state.
			var switchButton = new GameObject("switch").AddComponent<WeaponSwitchButtonVisibility>();
			GameMessenger.Get<MessageWeaponSwitchButtonVisibility>().Send(true);
			Assert.True(switchButton.Visible && switchButton.gameObject.activeSelf);
			GameMessenger.Get<MessageWeaponSwitchButtonVisibility>().Send(false);
			Assert.False(switchButton.Visible || switchButton.gameObject.activeSelf);

			var zoom = new GameObject("zoom").AddComponent<ZoomButtonController>();
			var element = zoom.gameObject.AddComponent<TutorialElement>();
			var m4 = Arm<PlayerWeapon>(M4(false));
			// The zoom button is hidden when there is no weapon and shown for the M4. During a
			// tutorial whose element is hidden, it stays hidden even for the M4.
			GameMessenger.Get<MessagePlayerWeaponChangeStarted>().Send(null);
			Assert.False(zoom.gameObject.activeSelf);
			GameMessenger.Get<MessagePlayerWeaponChangeStarted>().Send(m4);
			Assert.True(zoom.gameObject.activeSelf);
			// TutorialProps.InProgress is static, so it is put back right after the message.
			TutorialProps.InProgress = true;
			element.Visible = false;
			GameMessenger.Get<MessagePlayerWeaponChangeStarted>().Send(m4);
			TutorialProps.InProgress = false;
			Assert.False(zoom.gameObject.activeSelf);
		}

		/// <summary>
		/// Sets up a rocket sentry gun through a fresh mission's template: fire rate 0.5, full
		/// damage within 2, reduced damage within 4. The gun's target is a protagonist with 100
		/// health standing at z 10.
		/// </summary>
		private static SentryGunWeapon_RPG Rocket(out Destructible player, out SentryGunRef gunRef)
		{
			gunRef = new SentryGunRef();
			PrototypeGame.Mission = new Mission();
			PrototypeGame.Mission.templateRefs[gunRef] = new SentryGunTemplateRef { fire_rate = 0.5f, full_dmg_radius = 2, reduced_dmg_radius = 4,
				is_stun = true, shoot_sound_id = "rpg_shot", reload_sound_id = "rpg_reload" };
			var unit = new GameObject("player").AddComponent<Unit>();
			unit.transform.position = new Vector3(0, 0, 10);
			unit.gameObject.AddComponent<BoxCollider>();
			player = unit.destructible = unit.gameObject.AddComponent<Destructible>();
			player.health = 100;
			GameplayController.PlayerController.Protagonist = unit;
			var gun = Utils.LoadAndInstantiate("Enemies/SentryGunWeapon_RPG").GetComponent<SentryGunWeapon_RPG>();
			// Full damage is 30 and reduced damage 12.
			gun.Init(gunRef, new SentryGunInitialData { Damage = 30, DamageThroughCover = 10, DamageReduced = 12 });
			return gun;
		}

		[Fact]
		public void Rocket_FliesToTheTarget_FullDamageInsideTheFirstRadius_ReducedInsideTheSecond()
		{
			Destructible player;
			SentryGunRef gunRef;
			var gun = Rocket(out player, out gunRef);
			// A fire rate of 0.5 shots a second gives one shot every 2 s.
			Assert.Equal(2f, gun.shotInterval);

			// After 15 frames (0.75 s) the rocket is still in flight. The recorder's first
			// missile-finished line marks the hit: 100 - 30 = 70, with the explosion sound played
			// once.
			gun.MakeShotToTarget(new Vector3(0, 0, 10), 1f);
			Engine.RunFrames(15);
			Assert.Equal(100f, player.health);
			RunUntil(() => _recorder.log.Count > 0);
			Assert.Equal(70f, player.health);
			Assert.Equal(1, ((SoundEffect)SoundManager.Instance.GetEffect("exx_1")).playCount);

			// A wall at z 7 stops the next rocket about 3 units short of the player, inside the
			// reduced radius but outside the full one: 70 - 12 = 58.
			var wall = new GameObject("wall");
			wall.transform.position = new Vector3(0, 0, 7);
			wall.AddComponent<BoxCollider>();
			gun.MakeShot(Vector3.forward, 1f);
			RunUntil(() => _recorder.log.Count > 1);
			Assert.Equal(58f, player.health);

			// With the wall at z 5, the blast falls outside the 4 unit radius and does no harm.
			// All three shots played the shot sound.
			wall.transform.position = new Vector3(0, 0, 5);
			gun.MakeForwardShot(1f);
			RunUntil(() => _recorder.log.Count > 2);
			Assert.Equal(58f, player.health);
			Assert.Equal(3, ((SoundEffect)SoundManager.Instance.GetEffect("rpg_shot")).playCount);
		}
	}

	/// <summary>
	/// The player's weapon and the HUD in a mission that the loader has built from the booted game.
	/// </summary>
	public class PlayerWeaponHudLevelTests : EngineTest
	{
		private PlayerController _player;
		private HUDController _hud;

		public PlayerWeaponHudLevelTests()
		{
			// Boots with every scene and waits for ScreensManager.Instance, so Load starts from a
			// game whose screens are up.
			BootGameWithAllScenes();
			RunUntil(() => ScreensManager.Instance != null);
		}

		/// <summary>
		/// The first mission, started with the weapons given equipped before the tutorial's M4 and
		/// the initial sniper rifle, and with the base's health upgrade; gives the weapon in hand.
		/// </summary>
		private PlayerWeapon Load(params string[] weaponIds)
		{
			// Everything is changed before StartMission so that the loaded mission reads it.
			// Inserting at index 0 puts the given weapons first, so the first of them is the one
			// in hand.
			var inventory = Env.play.rules.gameState.Inventory;
			Env.play.rules.SetTutorialStep(TutorialData.Step.After_Mission_001_WithAssault);
			inventory.items.AddRange(weaponIds);
			inventory.equippedWeapons.InsertRange(0, weaponIds);
			inventory.ChangeUpgrade("baseunits_starter", UpgradeType.base_parameter_player_health, "upgrade_base_health_1");
			Env.play.StartMission("mission_harbor_arrival");
			// The mission is ready once gameplay is present and the loading screen is gone.
			RunUntil(() => GameplayController.Present && !LoadingScreen.IsShown);
			_player = GameplayController.PlayerController;
			_hud = _player.GetComponentInChildren<HUDController>();
			return Held;
		}

		private PlayerWeapon Held
		{
			get { return ((PlayerUnit)_player.Protagonist).weaponBehaviour.weapon; }
		}

		private GameObject Part(string path)
		{
			// Finds a HUD part by its path under the HUD, such as Fire, Zoom, Switch or
			// Charge/Count.
			return _hud.transform.Find(path).gameObject;
		}

		private void Fire(bool pressed)
		{
			// Sends the Fire button a press or a release, as UICamera does on touch.
			UICamera.Notify(Part("Fire"), "OnPress", pressed);
		}

		[Fact]
		public void Mission_HasTheHUDAndItsUICamera_ThePlayersViewIsTheMainCamera_TheBaseGivesTheHealth()
		{
			var m4 = Load();

			Assert.Equal("weapon_assault_m4", m4.name);
			Assert.Same(_player.PlayerCameraController.Camera, Camera.main);
			Assert.Same(_hud.HUDCamera, HUDController.PlatesUICamera);
			Assert.Contains(_hud.HUDCamera.GetComponent<UICamera>(), UICamera.list);
			// The base health upgrade gives the protagonist 100 health. The M4 has a scope and
			// does not charge, so Zoom shows and Charge stays hidden.
			Assert.Equal(100f, _player.Protagonist.destructible.health);
			Assert.True(Part("Zoom").activeSelf);
			Assert.False(Part("Charge").activeSelf);
		}

		[Fact]
		public void FireControl_ShootsAtTheWeaponsRateWhileHeld_DamagesWhatIsInTheAim_StopsOnRelease_OverheatsIfHeld()
		{
			var ak = Load("weapon_assault_ak");
			var target = PlayerWeaponHudTests.Target(new Vector3(0, 0, 10), 0);
			// A press fires at once: one round is gone and the target ahead is hit.
			Fire(true);
			Assert.Equal(29, ak.ammo);
			Assert.True(target.health < 10000f);
			// 8 rounds a second: a shot every third frame of 0.05 s.
			Engine.RunFrames(6);
			Assert.Equal(27, ak.ammo);
			// Six frames of holding make 0.3 s of heat. Releasing stops the fire, and six frames
			// without shooting cool the weapon back to 0.
			Assert.Equal(0.3f, ak.currentHeatTime, 2);
			Fire(false);
			Engine.RunFrames(6);
			Assert.Equal(27, ak.ammo);
			Assert.Equal(0f, ak.currentHeatTime, 2);

			Fire(true);
			// Held for 60 frames, the AK overheats and stops with 10 rounds left.
			Engine.RunFrames(60);
			Assert.True(ak.IsOverheated());
			Assert.Equal(10, ak.ammo);
		}

		[Fact]
		public void EmptyClip_Reloads()
		{
			var m4 = Load();
			Fire(true);
			// Firing until the clip is empty starts a reload. 41 frames later the clip is full at
			// 30 and the reload sound has played once.
			RunUntil(() => m4.ammo == 0);
			Assert.True(m4.reloading);
			Engine.RunFrames(41);
			Assert.Equal(30, m4.ammo);
			Assert.Equal(1, ((SoundEffect)SoundManager.Instance.GetEffect("m4_reload")).playCount);
		}

		[Fact]
		public void Drag_TurnsTheViewThatTheShotsFollow()
		{
			var m4 = Load();
			var ahead = PlayerWeaponHudTests.Target(new Vector3(0, 0, 10), 0);
			var right = PlayerWeaponHudTests.Target(new Vector3(10, 0, 0), 0);
			// A horizontal drag of 900 turns the view toward the target at x 10, so a single tap
			// misses the target ahead and hits the one to the right.
			UICamera.Notify(_hud.gameObject, "OnDrag", new Vector2(900, 0));
			Fire(true);
			Fire(false);
			Assert.Equal(10000f, ahead.health);
			Assert.True(right.health < 10000f);
		}

		[Fact]
		public void ZoomButton_ZoomsIntoTheWeaponsScopeAndBack()
		{
			var m4 = Load();
			var camera = _player.PlayerCameraController.Camera;
			// Zoom narrows the field of view from 60 to 30 and switches to the zoomed dispersion
			// and the scope, and a second click restores both.
			UICamera.Notify(Part("Zoom"), "OnClick", null);
			Assert.Equal(30f, camera.fieldOfView);
			Assert.True(m4.zoomMode);
			Assert.Equal(0.01f, m4.dispersion);
			Assert.True(m4.HudScope.activeSelf);
			UICamera.Notify(Part("Zoom"), "OnClick", null);
			Assert.Equal(60f, camera.fieldOfView);
			Assert.False(m4.zoomMode || m4.HudScope.activeSelf);
		}

		[Fact]
		public void EachCatalogueWeapon_IsArmedAndSwitchedTo_TheChargingOneChargesBeforeItShoots()
		{
			// Four given weapons plus the two already equipped make six. Five Switch clicks visit
			// each of them once, and together their names match the catalogue's weapon ids.
			Load("weapon_sniper_dragunov", "weapon_assault_gold", "weapon_assault_ak", "weapon_assault_02");
			Assert.True(Part("Switch").activeSelf);
			var held = new List<string> { Held.name };
			for (int i = 0; i < 5; i++)
			{
				UICamera.Notify(Part("Switch"), "OnClick", null);
				held.Add(Held.name);
			}
			Assert.Equal(Env.play.reference.GetAll<PlayerWeaponRef>().Select(w => (string)w.id).OrderBy(id => id), held.OrderBy(id => id));

			// A sixth click wraps back to the Dragunov, which is first in the list.
			UICamera.Notify(Part("Switch"), "OnClick", null);
			var dragunov = Assert.IsType<ChargingPlayerWeapon>(Held);
			Fire(true);
			// 2 charges a second, 3 to fill.
			Engine.RunFrames(15);
			// After 15 frames (0.75 s) one whole charge shows and no round has been fired. By 35
			// frames (1.75 s) the 1.5 s fill has passed and one round goes.
			Assert.Equal("1", Part("Charge/Count").GetComponent<UILabel>().text);
			Assert.Equal(5, dragunov.ammo);
			Engine.RunFrames(20);
			Assert.Equal(4, dragunov.ammo);
			// Releasing the button hides the charge display.
			Fire(false);
			Assert.False(Part("Charge").activeSelf);
		}
	}
}
