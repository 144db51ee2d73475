/*
 * Checks the game's dialogs on a booted game. Each test creates a dialog, reads its labels and
 * button groups, then taps buttons to check the callbacks and closing. The helpers Text, Tap and
 * LoadMenu are internal static, so ClientPlayRulesTests uses them too. A closed dialog is
 * destroyed by Unity and then compares equal to null, which is how the tests check that it closed.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.Localization;

namespace Game.Tests
{
	public class DialogTests : EngineTest
	{
		public DialogTests()
		{
			BootGame();
		}

		/// <summary>
		/// The path is relative to root's transform. A wrong path makes Find return null, and the
		/// call then throws NullReferenceException.
		/// </summary>
		internal static string Text(Component root, string path)
		{
			return root.transform.Find(path).GetComponent<UILabel>().text;
		}

		/// <summary>
		/// Sends OnClick through UICamera as a real click would, then runs a frame so the
		/// callback's effects and the dialog's destruction have happened before the caller asserts.
		/// </summary>
		internal static void Tap(Component root, string path)
		{
			UICamera.Notify(root.transform.Find(path).gameObject, "OnClick", null);
			Engine.RunFrame();
		}

		/// <summary>
		/// As the level loader will: the menu scene, whose root is the screens manager.
		/// </summary>
		internal static void LoadMenu()
		{
			// The scene name is added through Program.AddMenu before LoadLevel asks for it. The
			// frame after is needed before ScreensManager exists (checked at 400).
			Program.AddMenu(Env.props.SKU.Runtime.MENU_SceneName);
			Application.LoadLevel(Env.props.SKU.Runtime.MENU_SceneName);
			Engine.RunFrame();
		}

		[Fact]
		public void StandardDialog_EachVariantShowsItsTextsAndButtonsThatCallBackAndClose()
		{
			var calls = new List<string>();
			// With no callbacks, all three button groups stay hidden.
			var plain = StandardDialog.Create("Title", "Message");
			Assert.Equal("Title", plain.Title.label.text);
			Assert.Equal("Message", plain.Message.label.text);
			Assert.False(plain.OkGroup.activeSelf || plain.OkCancelGroup.activeSelf || plain.YesNoGroup.activeSelf);

			var ok = StandardDialog.CreateOK("T", "M", () => calls.Add("ok"));
			Assert.True(ok.OkGroup.activeSelf && !ok.OkCancelGroup.activeSelf && !ok.YesNoGroup.activeSelf);
			Assert.Equal("OK", Text(ok.OkGroup.transform, "ButtonOK/Label"));
			Tap(ok.OkGroup.transform, "ButtonOK");
			// Tapping OK ran the callback and destroyed the dialog.
			Assert.True(ok == null);

			var custom = StandardDialog.CreateWithButton("T", "M", () => calls.Add("custom"), "LID_CLAIM");
			// The button text comes from the localization id LID_CLAIM.
			Assert.Equal("Claim", Text(custom.OkGroup.transform, "ButtonOK/Label"));
			Tap(custom.OkGroup.transform, "ButtonOK");

			// The first callback belongs to the OK button and the second to Cancel, so tapping
			// Cancel records "second".
			var two = StandardDialog.CreateWithButtons("T", "M", () => calls.Add("first"), "Buy", () => calls.Add("second"), "Later");
			Assert.Equal("Buy", Text(two.OkCancelGroup.transform, "ButtonOK/Label"));
			Assert.Equal("Later", Text(two.OkCancelGroup.transform, "ButtonCancel/Label"));
			Tap(two.OkCancelGroup.transform, "ButtonCancel");

			var okCancel = StandardDialog.CreateOKCancel("T", "M", () => calls.Add("ok"), () => calls.Add("cancel"));
			Assert.True(okCancel.OkCancelGroup.activeSelf && !okCancel.OkGroup.activeSelf);
			Assert.Equal("Cancel", Text(okCancel.OkCancelGroup.transform, "ButtonCancel/Label"));
			Tap(okCancel.OkCancelGroup.transform, "ButtonOK");

			var yesNo = StandardDialog.CreateYesNo("T", "M", () => calls.Add("yes"), () => calls.Add("no"));
			Assert.Equal("Yes", Text(yesNo.YesNoGroup.transform, "ButtonYes/Label"));
			Tap(yesNo.YesNoGroup.transform, "ButtonNo");

			// The No callback is null, so tapping No closes the dialog and adds nothing to calls.
			var named = StandardDialog.CreateTwoButton("T", "M", () => calls.Add("yes"), null, "Exit", "Stay");
			Assert.Equal("Exit", Text(named.YesNoGroup.transform, "ButtonYes/Label"));
			Assert.Equal("Stay", Text(named.YesNoGroup.transform, "ButtonNo/Label"));
			Tap(named.YesNoGroup.transform, "ButtonNo");
			Assert.True(named == null);
			// Each dialog added at most one entry, in the order the buttons were tapped.
			Assert.Equal(new[] { "ok", "custom", "second", "ok", "no" }, calls);
			// A dialog with no buttons stays open.
			Assert.False(plain == null);
		}

		[Fact]
		public void StandardDialog_GivesTheExitPromptItsNativeButtonTextsOnResume()
		{
			// A dialog titled "Exit Game" first shows the usual Yes and No. After the engine
			// resumes and a frame runs, it shows Exit and Cancel.
			var prompt = StandardDialog.CreateYesNo("Exit Game", "M", null, null);
			Assert.Equal("Yes", Text(prompt.YesNoGroup.transform, "ButtonYes/Label"));
			Engine.Pause(false);
			Engine.RunFrame();
			Assert.Equal("Exit", Text(prompt.YesNoGroup.transform, "ButtonYes/Label"));
			Assert.Equal("Cancel", Text(prompt.YesNoGroup.transform, "ButtonNo/Label"));
		}

		[Fact]
		public void UpgradeDialogs_ShowTheMessageAndParametersAndCallBack()
		{
			int upgrades = 0, continues = 0;
			// Each button runs its own callback and closes the dialog, so each counter ends at 1.
			var upgrade = UpgradeCompletedDialog.Create("Damage upgraded", () => upgrades++, () => continues++);
			Assert.Equal("Damage upgraded", upgrade.Message.label.text);
			Tap(upgrade, "ButtonUpgrade");
			var again = UpgradeCompletedDialog.Create("Again", () => upgrades++, () => continues++);
			Tap(again, "ButtonContinue");
			Assert.Equal(1, upgrades);
			Assert.Equal(1, continues);
			Assert.True(upgrade == null && again == null);

			var wide = UpgradeCompletedWideDialog.Create(new List<UpgradeCompletedWideDialog.UpgradedParameter>
			{
				new UpgradeCompletedWideDialog.UpgradedParameter { p_name = "Damage", p_val_last = 12340, p_val_curr = 15000 },
				new UpgradeCompletedWideDialog.UpgradedParameter { p_name = "Fire rate", p_val_last = 8, p_val_curr = 9 },
			});
			var rows = wide.GetComponentsInChildren<Transform>().Where(t => t.name.StartsWith("pairNameValue")).ToArray();
			// Each row holds four labels: name, old value, ">" and new value. Large values are
			// shortened: 12340 becomes "12.34K" and 15000 becomes "15K", while 8 and 9 stay as
			// they are.
			Assert.Equal(new[] { "Damage", "12.34K", ">", "15K" }, rows[0].GetComponentsInChildren<UILabel>().Select(l => l.text));
			Assert.Equal(new[] { "Fire rate", "8", ">", "9" }, rows[1].GetComponentsInChildren<UILabel>().Select(l => l.text));
			// The two rows sit at y 45 and -65, 110 units apart.
			Assert.Equal(new[] { 45f, -65f }, rows.Select(r => r.localPosition.y));
			Tap(wide, "ButtonContinue");
			Assert.True(wide == null);
		}

		[Fact]
		public void HelpAndInformationDialogs_OpenWithTheContentTheCatalogueNames()
		{
			// These dialogs need the menu's ScreensManager. Its FontProvider is replaced so the
			// test can check that the content label uses that font.
			LoadMenu();
			ScreensManager.Instance.FontProvider = new GameObject("font").AddComponent<UIFont>();
			var explanation = SupportDroneExplanationDialog.Create();
			var text = explanation.transform.Find("Content/SupportDroneExplanationContent(Clone)/Text").GetComponent<UILabel>();
			Assert.Equal(Strings.GetString("LID_SUPPORT_DRONE_EXPLANATION"), text.text);
			Assert.Same(ScreensManager.Instance.FontProvider, text.bitmapFont);
			// The explanation dialog opens at scale 0.8 and grows to 1 within five frames, while
			// the traps dialog opens at full scale.
			Assert.Equal(0.8f, explanation.transform.localScale.x, 3);
			Engine.RunFrames(5);
			Assert.Equal(1f, explanation.transform.localScale.x, 3);
			Tap(explanation, "ButtonClose");
			Assert.True(explanation == null);

			var help = SupportDroneHelpDialog.Create();
			Assert.Equal("Support Drone", help.Title.label.text);
			Assert.Equal(Strings.GetString("LID_SUPPORT_DRONE_HELP_TEXT"), Text(help, "Content/SupportDroneHelpContent(Clone)/Text"));

			var traps = TrapsInformationDialog.Create();
			Assert.Equal(1f, traps.transform.localScale.x);
			Assert.Equal("Traps", traps.Title.label.text);
			Assert.Equal(Strings.GetString("LID_TRAPS_INFO_TEXT"), Text(traps.ScrollView, "TrapsInformationDialogContent(Clone)/Text"));
			// The traps scroll view's panel has static widgets. Its content's atlases are set only
			// after a frame, and both trap images share one atlas.
			Assert.True(traps.ScrollView.panel.widgetsAreStatic);
			Engine.RunFrame();
			var content = traps.ScrollView.GetComponentInChildren<TrapsInformationDialogContent>();
			Assert.NotNull(content.bandledTrap01.atlas);
			Assert.Same(content.bandledTrap01.atlas, content.bandledTrap03.atlas);

			// A catalogue without the explanation's content path opens nothing.
			Env.play.AssignReference(new MemoryStream(Encoding.UTF8.GetBytes(@"{ ""records"": {} }")));
			Assert.Null(SupportDroneExplanationDialog.Create());
		}

		[Fact]
		public void DialogLayer_IsMadeWithTheFirstDialogStacksDialogsAndGoesWithTheLevel()
		{
			// Before any dialog there is no UICamera and no ScreensManager.
			Assert.Empty(UICamera.list);
			Assert.False(ScreensManager.Exists());
			var first = StandardDialog.Create("1", "1");
			var second = StandardDialog.Create("2", "2");
			// Two dialogs share the one UICamera made for the first, on the Overlay layer. The
			// later dialog's panel is drawn above the earlier one, and its children take the
			// camera's layer.
			var camera = Assert.Single(UICamera.list);
			Assert.Equal(LayerMask.NameToLayer("Overlay"), camera.gameObject.layer);
			Assert.True(second.GetComponentInParent<UIPanel>().depth > first.GetComponentInParent<UIPanel>().depth);
			Assert.Equal(camera.gameObject.layer, second.Title.gameObject.layer);

			LoadMenu();
			Assert.True(ScreensManager.Exists());
			Assert.True(first == null && second == null);
			// Loading the menu destroys the dialogs and their camera along with the old level.
			Assert.Empty(UICamera.list);
		}
	}
}
