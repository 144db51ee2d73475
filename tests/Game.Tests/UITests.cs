/*
 * Exercises the game's NGUI helpers and widgets inside a booted engine. Each test builds
 * GameObjects and components directly, then drives them through UICamera.Notify messages or direct
 * calls. Where Unity defers work, it advances frames with Engine.RunFrame(s). It then asserts on
 * text, transforms, materials, sound play counts or receiver callbacks. Some tests change shared
 * settings on Env, such as localization mode, asset bundle use or play rules, and those settings
 * stay changed for the rest of that test.
 */
using System;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.SoundManager;

namespace Game.Tests
{
	public class UITests : EngineTest
	{
		/// <summary>
		/// xUnit builds a new instance for every test method, so the game is booted again before
		/// each test.
		/// </summary>
		public UITests()
		{
			BootGame();
			// The screen-size figures asserted in the tutorial block screen test are all derived
			// from this 1280×720 resolution.
			Screen.SetResolution(1280, 720, true);
		}

		/// <summary>
		/// Reads the material of the UITexture on the component's object. If there is no UITexture,
		/// GetComponent yields null and the property access throws.
		/// </summary>
		private static Material Material(Component c)
		{
			return c.GetComponent<UITexture>().material;
		}

		/// <summary>
		/// Goes through the transform so both overloads share one lookup.
		/// </summary>
		private static Material Material(GameObject go)
		{
			return Material(go.transform);
		}

		[Fact]
		public void UIUtil_FormatsNumbersTimesAndNames()
		{
			// 12340 is abbreviated to two decimals as "12.34K", while 999999 rounds up into the
			// next unit as "1M".
			Assert.Equal("12.34K", 12340.ToShortString());
			Assert.Equal("1M", 999999.ToShortString());
			Assert.Equal("-15K", (-15000L).ToShortString());
			Assert.Equal("1.5B", 1500000000L.ToShortString());
			// Below ten thousand the value stays unabbreviated, with a group separator.
			Assert.Equal("9,999", 9999f.ToShortString());
			// A zero value is replaced by the supplied placeholder.
			Assert.Equal("-", 0.ToShortStringOrUncommonZero("-"));
			Assert.Equal("12.5%", 0.125.ToShortStringEx(perCentRelative: true));
			Assert.Equal("0", 0.0.ToShortStringEx(true).SanitizePlus());
			// With the sign flag, the Ex variant prefixes "+" and keeps 999999 in thousands as
			// "+1,000K", unlike ToShortString, which gives "1M".
			Assert.Equal("+1,000K", 999999.0.ToShortStringEx(true));
			Assert.Equal("#1,234,567", UIUtil.FormatRankString(1234567));
			// Days fold into the hour field: 1 day 2 hours shows as 26.
			Assert.Equal("26:05:03", new TimeSpan(1, 2, 5, 3).ToStringStyle1());
			// A negative span is clamped to zero rather than printed with a sign.
			Assert.Equal("00:00:00", TimeSpan.FromSeconds(-5).ToStringStyle1());
			Assert.Equal("[FF8000]", "ff8000".ToNGUIColor().ToNGUIString());
			Assert.Equal("Assault", WeaponType.Assault.GetLocalizedIconName());
			Assert.Equal("Heal", DroneWeaponType.heal_gun.GetLocalizedDamageParamName());
			Assert.Equal("Invite only", ClanState.JoinType.InviteOnly.GetLocalizedName());
		}

		[Fact]
		public void UIUtil_InputFiltersTakeOnlyWhatTheFieldAllows()
		{
			// Each filter returns the character to insert, possibly upper-cased, or '\0' to reject
			// it.
			Assert.Equal('A', UIUtil.InputValidationTextASCIIUpperCaseSafe("", 0, 'a'));
			Assert.Equal('\0', UIUtil.InputValidationTextASCIIUpperCaseSafe("", 0, '"'));
			Assert.Equal('\0', UIUtil.InputValidationTextUpperCaseLocalizedSafe("", 0, 'ж'));
			// The same limit of 6 and the same input character are accepted after "ab" but refused
			// after "абв", although neither text reaches six characters.
			Assert.Equal('x', UIUtil.InputValidationTextWithLength("ab", 2, 'x', 6));
			Assert.Equal('\0', UIUtil.InputValidationTextWithLength("абв", 3, 'x', 6));
			Assert.Equal('K', UIUtil.InputValidationNickName("", 0, 'k'));
			Assert.Equal('\0', UIUtil.InputValidationNickName("", 0, '_'));
			Assert.Equal('\0', UIUtil.InputValidationClanName("", 0, 'ж'));
			Assert.Equal('!', UIUtil.InputValidationBragMessage("", 0, '!'));
			Assert.Equal('\0', UIUtil.InputValidationBragMessage("", 0, '#'));

			// Switching the SKU localization mode to CHINA makes the clan-name and localized
			// filters accept, and upper-case, the Cyrillic letter they rejected above.
			Env.props.SKU.Runtime.UISpecialLocalizationMode = SKUSettings.UISpecialLocalizationMode.CHINA;
			Assert.Equal('Ж', UIUtil.InputValidationClanName("", 0, 'ж'));
			Assert.Equal('Ж', UIUtil.InputValidationTextUpperCaseLocalizedSafe("", 0, 'ж'));
		}

		[Fact]
		public void UIUtil_StoreIconOfAnEvolvedWeaponGetsTheEvolvedEffect()
		{
			// Starts from fresh rules and game state, so the first icon is built without any
			// evolution upgrade.
			Env.play.rules = new PlayRules(Env.play.reference, new StoreRules(), new GameState());
			var storeItem = Env.play.reference.Find<StoreItemRef>("store_weapon_assault_m4");
			var icon = new GameObject("icon").AddComponent<StoreItemIcon>();
			GameObject shown = null;
			// The callback receives the instantiated icon object; the test captures it to inspect
			// its name, parent and material.
			UIUtil.InitItemIconWithStoreItem(icon, storeItem, go => shown = go);
			Assert.Equal("assault_m4_large(Clone)", shown.name);
			Assert.Same(icon.transform, shown.transform.parent);
			Assert.NotEqual("CK3/UI/StoreIconEvolved", Material(shown).shader.name);

			// Assigns an evolution-tier upgrade to the weapon, so re-initialising the same icon
			// must switch to the evolved look.
			Env.play.rules.AssignWeaponUpgrade("weapon_assault_m4", UpgradeType.weapon_parameter_evolution_tier, "upgrade_m4_evolution_2");
			UIUtil.InitItemIconWithStoreItem(icon, storeItem, go => shown = go);
			Engine.RunFrame();
			// Assert.Single after a frame proves re-initialising leaves exactly one texture under
			// the icon, not the old one plus the new one.
			var material = Material(Assert.Single(icon.GetComponentsInChildren<UITexture>()));
			Assert.Equal("CK3/UI/StoreIconEvolved", material.shader.name);
			Assert.Equal(new Color(1f, 128 / 255f, 0f), material.GetColor("_EffectColor"));
			Assert.Equal(2f, material.GetFloat("_GlowSpeed"));
			Assert.NotNull(shown.transform.Find("EvolvedBackground(Clone)"));
			// The glow sprite must carry the same colour that the shader receives as _EffectColor.
			Assert.Equal(new Color(1f, 128 / 255f, 0f), shown.transform.Find("EvolvedGlow(Clone)").GetComponent<UISprite>().color);
		}

		[Fact]
		public void UIUtil_CallsANamedMethodAcrossAnObjectTreeAndSetsButtonsAndGrids()
		{
			var root = new GameObject("root").AddComponent<UIButton>();
			var child = NGUITools.AddChild(root.gameObject).AddComponent<UIButton>();
			// SetEnableUIButtons affects only the given object's own button; the child stays
			// enabled.
			UIUtil.SetEnableUIButtons(false, root.gameObject);
			Assert.False(root.isEnabled);
			Assert.True(child.isEnabled);
			// ExecuteAll reaches the child as well, by invoking SetEnabled by name on every
			// UIButton in the tree.
			UIUtil.ExecuteAll<UIButton>(root.gameObject, "SetEnabled", false);
			Assert.False(child.isEnabled);

			var scroll = new GameObject("scroll").AddComponent<UIScrollView>();
			var grid = NGUITools.AddChild(scroll.gameObject).AddComponent<UIGrid>();
			// This is the grid's first child, so a repositioned grid puts it back at the origin.
			var second = NGUITools.AddChild(grid.gameObject).transform;
			NGUITools.AddChild(grid.gameObject);
			second.localPosition = new Vector3(500f, 0f);
			scroll.gameObject.SetActive(false);
			// The grid is repositioned even though its scroll view is inactive, and the call
			// leaves the view inactive.
			UIUtil.UpdateScrollAndGrid(scroll, grid);
			Assert.Equal(Vector3.zero, second.localPosition);
			Assert.False(scroll.gameObject.activeSelf);
		}

		[Fact]
		public void UIElement_NestsAndCachesItsParts()
		{
			var plate = UIElement.Create<UIElement>("GUI/Common/Prefabs/Plate");
			var icon = plate.AttachPrefab<UISprite>("GUI/Common/Prefabs/UISprite", plate.transform);
			// A temp component is expected to be destroyed on Remove, unlike the cached parts.
			var temp = plate.AddTempComponent<UILabel>();
			Assert.True(plate.gameObject.activeSelf && plate.isActivated);
			Assert.Same(plate.transform, icon.transform.parent);
			plate.hidden = true;
			Assert.False(plate.gameObject.activeSelf);
			plate.hidden = false;

			// With caching on, Remove only deactivates the plate and its attached parts. Create
			// and AttachPrefab then hand back the same instances.
			plate.Remove();
			Engine.RunFrame();
			Assert.False(plate.gameObject.activeSelf || icon.gameObject.activeSelf);
			// Uses Unity's overloaded == because a destroyed object is not a null reference, so
			// Assert.Null would fail.
			Assert.True(temp == null);
			Assert.Same(plate, UIElement.Create<UIElement>("GUI/Common/Prefabs/Plate"));
			Assert.Same(icon, plate.AttachPrefab<UISprite>("GUI/Common/Prefabs/UISprite", plate.transform));

			// Once caching is off, Remove really destroys the plate, yet the attached icon object
			// survives.
			plate.DisableCaching();
			plate.Remove();
			Engine.RunFrame();
			Assert.True(plate == null);
			Assert.False(icon == null);
		}

		[Fact]
		public void ButtonEffects_SoundOutlineAndSelflumPlayOnPressAndRelease()
		{
			var button = new GameObject("button");
			// The button stays inactive while its components are added and configured, so their
			// Awake/OnEnable run only after target, multiplier and transition are set.
			button.SetActive(false);
			button.AddComponent<UIButtonSound>().type = UIButtonSound.ButtonSound.Ok;
			var label = new GameObject("label").AddComponent<UILabel>();
			button.AddComponent<UIButtonLabelOutline>().target = label;
			var art = new GameObject("art").AddComponent<UITexture>();
			var selflum = button.AddComponent<UIButtonSelflum>();
			selflum.target = art.gameObject;
			selflum.multiplier = 2f;
			selflum.transition = 0.1f;
			button.SetActive(true);
			var sound = (SoundEffect)SoundManager.Instance.GetEffect("button_ok");

			UICamera.Notify(button, "OnPress", true);
			Engine.RunFrames(2);
			Assert.Equal(1, sound.playCount);
			Assert.True(TweenLabelOutline.IsRunning(label.gameObject));
			Assert.Equal(UILabel.Effect.Outline, label.effectStyle);
			Assert.True(label.effectDistance.x > 10f);
			// While pressed, the target's _Selflum equals the multiplier of 2.
			Assert.Equal(2f, Material(art).GetFloat("_Selflum"));

			UICamera.Notify(button, "OnPress", false);
			Engine.RunFrames(4);
			// Releasing does not play the sound again; it played once, on press.
			Assert.Equal(1, sound.playCount);
			Assert.Equal(UILabel.Effect.None, label.effectStyle);
			Assert.Equal(1f, label.alpha);
			// After release the outline is removed, the label is fully opaque and _Selflum is back
			// to 1.
			Assert.Equal(1f, Material(art).GetFloat("_Selflum"));
		}

		[Fact]
		public void ButtonSelflum_PausesTheTargetsOtherSelflumWhileItPlays()
		{
			var art = new GameObject("art");
			art.SetActive(false);
			art.AddComponent<UITexture>();
			var other = art.AddComponent<Zenmetor.UIAnimation.UIAnimationShaderSelflum>();
			var selflum = art.AddComponent<UIButtonSelflum>();
			selflum.target = art;
			art.SetActive(true);
			// Starts another selflum animation on the same target, from 0 to 1 over 0.2, before
			// the button is pressed.
			other.Setup(0f, 1f, 0f, 0.2f, Zenmetor.UIAnimation.Interpolators.EasingType.Linear);
			other.Play();
			Engine.RunFrame();

			UICamera.Notify(art, "OnPress", true);
			Engine.RunFrames(10);
			// The other animation still reports isPlaying after the press and ten frames.
			Assert.True(other.isPlaying);
		}

		[Fact]
		public void ButtonSound_PlaysWithAssetBundlesOnlyOnceTheInitialPackIsReady()
		{
			var sound = (SoundEffect)SoundManager.Instance.GetEffect("button_buy");
			var button = new GameObject("button").AddComponent<UIButtonSound>();
			button.type = UIButtonSound.ButtonSound.Buy;
			// With the OnClick handler the press is silent; only the click plays, so the count is
			// 1.
			button.handler = UIButtonSound.EventHandler.OnClick;
			UICamera.Notify(button.gameObject, "OnPress", true);
			UICamera.Notify(button.gameObject, "OnClick", null);
			Assert.Equal(1, sound.playCount);

			Env.props.UseAssetBundles = true;
			// With asset bundles in use, PlaySound stays silent until the DLC reports its initial
			// pack ready.
			UIButtonSound.PlaySound(UIButtonSound.ButtonSound.Buy);
			Assert.Equal(1, sound.playCount);
			Env.dlc.dlc.InitialPackReady = true;
			UIButtonSound.PlaySound(UIButtonSound.ButtonSound.Buy);
			Assert.Equal(2, sound.playCount);
		}

		[Fact]
		public void WidgetGroupsColourTogetherAndDragsReachTheScrollViewFromThePressingTouchOnly()
		{
			var group = new GameObject("group").AddComponent<UIColoredWidgetsGroup>();
			// Calling SetColor before any widget list is assigned must not throw.
			group.SetColor(Color.red);
			group.widgetsGroup = new System.Collections.Generic.List<UIWidget> { new GameObject("a").AddComponent<UISprite>(), new GameObject("b").AddComponent<UILabel>() };
			group.SetColor(Color.red);
			Assert.All(group.widgetsGroup, w => Assert.Equal(Color.red, w.color));

			var view = new GameObject("view").AddComponent<UIScrollView>();
			var drag = new GameObject("item").AddComponent<UIDragScrollViewCustom>();
			drag.scrollView = view;
			// Every drag applies a delta of 30 on x. A final x of 30 therefore means exactly one
			// drag reached the view.
			UICamera.currentTouch.delta = new Vector2(30f, 0f);
			UICamera.currentTouchID = 1;
			UICamera.Notify(drag.gameObject, "OnPress", true);
			// A drag, and then a release, from touch 2 must be ignored because touch 1 started the
			// press. Touch 1's next drag still moves the view.
			UICamera.currentTouchID = 2;
			UICamera.Notify(drag.gameObject, "OnDrag", Vector2.zero);
			UICamera.Notify(drag.gameObject, "OnPress", false);
			UICamera.currentTouchID = 1;
			UICamera.Notify(drag.gameObject, "OnDrag", Vector2.zero);
			Assert.Equal(30f, view.transform.localPosition.x);

			view.enabled = false;
			// Neither this drag nor the one after re-enabling moves the view further: x stays at
			// 30.
			UICamera.Notify(drag.gameObject, "OnDrag", Vector2.zero);
			view.enabled = true;
			UICamera.Notify(drag.gameObject, "OnDrag", Vector2.zero);
			// currentTouchID is static on UICamera, so it is set back to -1 after use.
			UICamera.currentTouchID = -1;
			Assert.Equal(30f, view.transform.localPosition.x);
		}

		[Fact]
		public void ExternalPrefabLoadsUnderItsHolderAndBuyButtonShowsAndReportsItsPrice()
		{
			var holder = new GameObject("holder");
			// The holder stays inactive until pathToPrefab is set, so the load on activation sees
			// the path.
			holder.SetActive(false);
			holder.AddComponent<LoadExternalPrefab>().pathToPrefab = "Icons/Weapons/assault_m4_large";
			holder.SetActive(true);
			Assert.Same(holder.transform, holder.GetComponentInChildren<UITexture>().transform.parent);
			// With no path set, nothing is instantiated under the object.
			Assert.Equal(0, new GameObject("empty").AddComponent<LoadExternalPrefab>().transform.childCount);

			var buy = Utils.LoadAndInstantiate("GUI/Common/Prefabs/ButtonBuy").GetComponent<ButtonBuy>();
			var receiver = new BuyReceiver();
			var sc = Env.play.reference.Find<CurrencyRef>("sc");
			buy.Init(sc, 12340, receiver);
			// The price uses the same short format as ToShortString, so 12340 shows as "12.34K".
			Assert.Equal("12.34K", buy.Number.label.text);
			buy.SetLocked(true);
			// Locking replaces the price text, and unlocking restores it.
			Assert.Equal("Locked", buy.Number.label.text);
			buy.SetLocked(false);
			Assert.Equal("12.34K", buy.Number.label.text);
			// An OnPressed message makes the button pass its currency and amount to the receiver
			// given in Init.
			UICamera.Notify(buy.gameObject, "OnPressed", null);
			Assert.Same(sc, receiver.currency);
			Assert.Equal(12340, receiver.number);
		}

		/// <summary>
		/// Records the last currency and amount reported, so the test can compare them.
		/// </summary>
		private class BuyReceiver : ButtonBuy.IReceiver
		{
			public CurrencyRef currency;
			public long number;

			public void OnBuyButtonPressed(CurrencyRef currency, long number)
			{
				this.currency = currency;
				this.number = number;
			}
		}

		/// <summary>
		/// The box is 200×100 and the child 400×400, giving ratios of 0.5 on x and 0.25 on y.
		/// Shrink scales each axis by its own ratio, ResizeWidth scales only x and ResizeHeight
		/// only y. ResizeRect scales both axes by the smaller ratio, 0.25.
		/// </summary>
		[Theory]
		[InlineData(UIWidgetOverflow.OverflowType.Shrink, 0.5f, 0.25f)]
		[InlineData(UIWidgetOverflow.OverflowType.ResizeWidth, 0.5f, 1f)]
		[InlineData(UIWidgetOverflow.OverflowType.ResizeHeight, 1f, 0.25f)]
		[InlineData(UIWidgetOverflow.OverflowType.ResizeRect, 0.25f, 0.25f)]
		public void WidgetOverflow_FitsItsChildWidgetInEachMode(UIWidgetOverflow.OverflowType mode, float x, float y)
		{
			var box = new GameObject("box");
			box.SetActive(false);
			var content = NGUITools.AddChild(box).AddComponent<UISprite>();
			content.width = content.height = 400;
			content.transform.localPosition = new Vector3(10f, 20f);
			var overflow = box.AddComponent<UIWidgetOverflow>();
			overflow.width = 200;
			overflow.height = 100;
			overflow.overflow = mode;
			box.SetActive(true);

			overflow.Overflow();
			// The child widget is picked up as shrinkWidget, re-centred at zero, and its z scale
			// stays at 1.
			Assert.Same(content, overflow.shrinkWidget);
			Assert.Equal(Vector3.zero, content.transform.localPosition);
			Assert.Equal(new Vector3(x, y, 1f), content.transform.localScale);
		}

		[Fact]
		public void WidgetOverflow_MeasuresWidthsAlongX()
		{
			var overflow = new GameObject("box").AddComponent<UIWidgetOverflow>();
			// The box's own x scale doubles its usable width: 200 × 2 / 200 gives a child x scale
			// of 2.
			overflow.transform.localScale = new Vector3(2f, 1f, 1f);
			overflow.width = overflow.height = 200;
			overflow.shrinkWidget = new GameObject("content").AddComponent<UISprite>();
			overflow.shrinkWidget.width = overflow.shrinkWidget.height = 200;
			overflow.overflow = UIWidgetOverflow.OverflowType.ResizeWidth;
			overflow.Overflow();
			Assert.Equal(2f, overflow.shrinkWidget.transform.localScale.x);
		}

		[Fact]
		public void TutorialArrow_EasesTowardItsTargetUnderTheOverlayCameraAndFades()
		{
			// Loads the menu and opens a standard OK dialog so the arrow has a real label under a
			// panel to point at. Five frames let the layout settle.
			DialogTests.LoadMenu();
			var dialog = StandardDialog.CreateOK("T", "M", null);
			var target = dialog.OkGroup.transform.Find("ButtonOK/Label").GetComponent<UILabel>();
			target.transform.localPosition = new Vector3(200f, 100f);
			Engine.RunFrames(5);

			var arrow = TutorialArrow.Instance;
			var panel = arrow.GetComponent<UIPanel>();
			Assert.Equal(LayerMask.NameToLayer("Overlay"), arrow.gameObject.layer);
			arrow.PointAt(target, UIWidget.Pivot.TopLeft);
			// The arrow's panel is drawn one depth above the target's panel.
			Assert.Equal(target.panel.depth + 1, panel.depth);
			Engine.RunFrames(20);
			Assert.Equal(1f, panel.alpha);
			Assert.Equal(150f, arrow.transform.position.x, 1);
			Assert.Equal(150f, arrow.transform.position.y, 1);

			// Hide fades the panel alpha to 0 and then deactivates the arrow.
			arrow.Hide();
			Engine.RunFrames(10);
			Assert.Equal(0f, panel.alpha);
			Assert.False(arrow.gameObject.activeSelf);
		}

		[Fact]
		public void TutorialBlockScreen_CoversTheScreenButTheWidgetItPointsAt()
		{
			// ScreenWidth is 1280 × 16 / 9 ≈ 2275.56 at the fixed resolution.
			Assert.Equal(1280f * 16f / 9f, UIUtil.ScreenWidth(), 3);
			// Viewport (0,0) maps to the bottom-left of a centred space: half the screen width to
			// the left and 640, half of 1280, down.
			Assert.Equal(new Vector2(-UIUtil.ScreenWidth() / 2f, -640f), UIUtil.ViewportPointToScreenPoint(Vector2.zero));
			Assert.Equal(1280f / 720f, UIUtil.PixelsToLocal(), 4);

			var screen = Utils.LoadAndInstantiate("GUI/Common/Prefabs/TutorialBlockScreen").GetComponent<TutorialBlockScreen>();
			// The block texture is sized to the screen, with the width rounded up to 2276 and
			// _Aspect = 2276/1280.
			Assert.Equal(2276, screen.texture.width);
			Assert.Equal(1280, screen.texture.height);
			Assert.Equal(2276f / 1280f, Material(screen.texture).GetFloat("_Aspect"), 4);

			var widget = new GameObject("target").AddComponent<UISprite>();
			widget.width = 200;
			widget.transform.position = new Vector3(100f, 0f);
			// The screen is hidden first so the test can show that PointAt activates it again.
			screen.Hide();
			screen.PointAt(widget);
			Assert.True(screen.gameObject.activeSelf);
			// The hole's x bounds run from 0.5 (1138/2276, the centre) to 1338/2276, a span of 200
			// matching widget.width. Its y bounds run from 590/1280 to 690/1280, a span of 100
			// around the centre at 640.
			Assert.Equal(new Vector4(0.5f, 590f / 1280f, 1338f / 2276f, 690f / 1280f), Material(screen.texture).GetVector("_Vector"));
		}
	}
}
