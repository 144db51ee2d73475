namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The dialog offered once the day's challenges are used up.
	/// </summary>
	public class RefillChallengesDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Menu/Prefabs/RefillChallengesDialog";

		public static RefillChallengesDialog Create()
		{
			RefillChallengesDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as RefillChallengesDialog;
			dialog.Init();
			return dialog;
		}
	}
}
