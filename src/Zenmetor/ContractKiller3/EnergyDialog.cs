namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The dialog that refills the player's energy, opened from the top bar.
	/// </summary>
	public class EnergyDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Menu/Prefabs/EnergyDialog";

		public static EnergyDialog Create()
		{
			EnergyDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as EnergyDialog;
			dialog.Init();
			return dialog;
		}
	}
}
