namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Asks the player to rate the game: rating gives the rate-me prize once and marks the player
	/// as having rated; later only closes it.
	/// </summary>
	public class RateMeDialog : ModalDialogContent
	{
		const string RESOURCE_PATH = "GUI/Common/Prefabs/RateMeDialog";

		public static RateMeDialog Create()
		{
			RateMeDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as RateMeDialog;
			dialog.Init();
			return dialog;
		}

		public void OnRateTapped()
		{
			Env.play.IncentivizedRateMe();
			Destroy();
		}

		public void OnLaterTapped()
		{
			Destroy();
		}
	}
}
