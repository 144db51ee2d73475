using System;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A popup with a title and a message; the close action runs when it closes.
	/// </summary>
	public class StoryDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Common/Prefabs/StoryDialog";

		public string title { get; private set; }
		public string message { get; private set; }
		private Action _onClose;

		public static StoryDialog Create(string title, string message)
		{
			StoryDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as StoryDialog;
			dialog.title = title;
			dialog.message = message;
			dialog.Init();
			return dialog;
		}

		public void SetOnCloseAction(Action onClose)
		{
			_onClose = onClose;
		}

		private void OnDestroy()
		{
			LangUtils.InvokeEvent(_onClose);
		}
	}
}
