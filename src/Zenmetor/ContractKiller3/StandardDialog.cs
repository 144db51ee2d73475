/*
 * Builds modal message dialogs from one prefab. Create sets the title and message texts, hides all
 * three button groups and calls Init. Each factory variant then stores its callbacks and shows
 * exactly one group. The tapped-button handlers run the matching stored callback and then destroy
 * the dialog. A static flag, raised when the application resumes, makes Update rewrite the yes and
 * no button texts of an open exit prompt.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class StandardDialog : ModalDialogContent
	{
		const string RESOURCE_PATH = "GUI/Common/Prefabs/StandardDialog";

		public LabelLocalization Title;
		public LabelLocalization Message;

		public GameObject OkGroup;
		public GameObject OkCancelGroup;
		public GameObject YesNoGroup;

		/// <summary>
		/// These callbacks are set by the factory methods; a factory leaves the callbacks of the
		/// groups it hides unassigned.
		/// </summary>
		[HideInInspector]
		public System.Action OnOk;
		[HideInInspector]
		public System.Action OnCancel;
		[HideInInspector]
		public System.Action OnYes;
		[HideInInspector]
		public System.Action OnNo;

		public static StandardDialog Create(string title, string message)
		{
			StandardDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as StandardDialog;

			dialog.Title.nonLocalizedText = title;
			dialog.Message.nonLocalizedText = message;

			// All groups start hidden, so a dialog built by Create alone shows no buttons; Init
			// runs in this state, before any variant picks a group.
			dialog.OkGroup.SetActive(false);
			dialog.OkCancelGroup.SetActive(false);
			dialog.YesNoGroup.SetActive(false);

			dialog.Init();

			return dialog;
		}

		public static StandardDialog CreateOK(string title, string message, System.Action onOk)
		{
			StandardDialog dialog = Create(title, message);
			dialog.OnOk = onOk;

			dialog.OkGroup.SetActive(true);
			dialog.OkCancelGroup.SetActive(false);
			dialog.YesNoGroup.SetActive(false);

			// The OK label is set to LID_OK on every call; CreateWithButton replaces this text
			// afterwards with its own id.
			dialog.OkGroup.GetComponentInChildren<LabelLocalization>().localizedText = new Zenmetor.Localization.LocalizedString("LID_OK");

			return dialog;
		}

		/// <summary>
		/// Create dialog with "Custom" button.
		/// </summary>
		public static StandardDialog CreateWithButton(string title, string message, System.Action onButton, string buttonTextId)
		{
			// Reuses the single-button OK layout, so onButton becomes OnOk and OnOKTapped triggers
			// it.
			StandardDialog dialog = CreateOK(title, message, onButton);
			dialog.OkGroup.GetComponentInChildren<LabelLocalization>().localizedText = new Zenmetor.Localization.LocalizedString(buttonTextId);
			return dialog;
		}

		public static StandardDialog CreateWithButtons(string title, string message, System.Action onButton1, string button1Text, System.Action onButton2, string button2Text)
		{
			StandardDialog dialog = CreateOKCancel(title, message, onButton1, onButton2);
			// Both texts are set as plain non-localized strings at the fixed child paths
			// ButtonOK/Label and ButtonCancel/Label; button1 maps to OnOk and button2 to OnCancel.
			dialog.OkCancelGroup.transform.Find("ButtonOK/Label").GetComponent<LabelLocalization>().nonLocalizedText = button1Text;
			dialog.OkCancelGroup.transform.Find("ButtonCancel/Label").GetComponent<LabelLocalization>().nonLocalizedText = button2Text;
			return dialog;
		}

		public static StandardDialog CreateOKCancel(string title, string message, System.Action onOk, System.Action onCancel)
		{
			StandardDialog dialog = Create(title, message);
			dialog.OnOk = onOk;
			dialog.OnCancel = onCancel;

			dialog.OkGroup.SetActive(false);
			dialog.OkCancelGroup.SetActive(true);
			dialog.YesNoGroup.SetActive(false);

			return dialog;
		}

		public static StandardDialog CreateYesNo(string title, string message, System.Action onYes, System.Action onNo)
		{
			StandardDialog dialog = Create(title, message);
			dialog.OnYes = onYes;
			dialog.OnNo = onNo;

			dialog.OkGroup.SetActive(false);
			dialog.OkCancelGroup.SetActive(false);
			dialog.YesNoGroup.SetActive(true);

			return dialog;
		}

		/// <param name="yesButtonText">Yes Button Replacement text (Native language)</param> 
		/// <param name="noButtonText">No Button Replacement text (Native language)</param> 
		public static StandardDialog CreateTwoButton(string title, string message, System.Action onYes, System.Action onNo, string yesButtonText, string noButtonText)
		{
			StandardDialog dialog = Create(title, message);
			dialog.OnYes = onYes;
			dialog.OnNo = onNo;

			dialog.OkGroup.SetActive(false);
			dialog.OkCancelGroup.SetActive(false);
			dialog.YesNoGroup.SetActive(true);

			// GameObject.Find searches all active objects in the scene by name rather than only
			// this dialog's children; the texts are written to the UILabel directly, without
			// localization.
			var yesButton = GameObject.Find("ButtonYes").GetComponentInChildren<UILabel>();
			if (yesButton != null) {
				yesButton.text = yesButtonText;
			}

			var noButton = GameObject.Find("ButtonNo").GetComponentInChildren<UILabel>();
			if (noButton != null) {
				noButton.text = noButtonText;
			}

			return dialog;
		}

		#region update
		/// <summary>
		/// Shared by all instances and set when the application returns from pause; nothing in this
		/// class clears it, so after a resume each Update repeats the check below.
		/// </summary>
		static bool _resumeCheck;

		void OnApplicationPause(bool pause)
		{
			if (!pause) {
				_resumeCheck = true;
			}
		}

		void Update()
		{
			// Bugfix keep button text after resume without completety reload localization
			if (_resumeCheck) {
				// Acts only while objects named ButtonYes, ButtonNo and StandardDialog(Clone) all
				// exist in the scene; the dialog is looked up by name, not taken from this
				// instance.
				if (GameObject.Find("ButtonYes") && GameObject.Find("ButtonNo") && GameObject.Find("StandardDialog(Clone)"))
				{
					StandardDialog dialog = GameObject.Find("StandardDialog(Clone)").GetComponent<StandardDialog>();

					// Only a dialog whose title label currently shows the exit prompt title gets
					// its buttons renamed to the exit and cancel strings.
					if (dialog.Title.label.text.Equals(AJavaTools.UI.GetString("exit_prompt_title", new string[] { "Exit Game" })))
					{
						var yesButton = GameObject.Find("ButtonYes").GetComponentInChildren<UILabel>();
						if (yesButton != null) {
							yesButton.text = AJavaTools.UI.GetString("exit_prompt_button_exit", new string[] { "Exit" });
						}

						var noButton = GameObject.Find("ButtonNo").GetComponentInChildren<UILabel>();
						if (noButton != null) {
							noButton.text = AJavaTools.UI.GetString("exit_prompt_button_cancel", new string[] { "Cancel" });
						}
					}
				}
			}
		}
		#endregion

		public void OnYesTapped()
		{
			// The callback runs before Destroy, so it still sees the dialog alive; all four
			// handlers follow the same order.
			LangUtils.InvokeEvent(OnYes);
			Destroy();
		}

		public void OnNoTapped()
		{
			LangUtils.InvokeEvent(OnNo);
			Destroy();
		}

		public void OnOKTapped()
		{
			LangUtils.InvokeEvent(OnOk);
			Destroy();
		}

		public void OnCancelTapped()
		{
			LangUtils.InvokeEvent(OnCancel);
			Destroy();
		}
	}
}
