using System;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Shows network errors to the player, one dialog at a time: while one is up, a further error
	/// is not shown. The dialog's button runs the callback; a restart dialog's button is labelled
	/// restart.
	/// </summary>
	public class NetworkWatchdog
	{
		private StandardDialog _dialog;

		public StandardDialog dialog
		{
			get { return _dialog; }
		}

		public void ErrorDispatch(NetworkErrorDesc desc, Action onButton)
		{
			if (_dialog != null)
				return;
			string message = desc.message + "\n" + desc.printoutUI;
			_dialog = desc.dialogType == ErrorDialogType.Restart
				? StandardDialog.CreateWithButton(desc.caption, message, onButton, "LID_RESTART")
				: StandardDialog.CreateOK(desc.caption, message, onButton);
		}
	}
}
