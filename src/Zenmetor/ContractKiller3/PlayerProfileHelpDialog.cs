/*
 * Loads the player-profile help dialog from its prefab and initialises it before returning it.
 */
namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The help on the player profile.
	/// </summary>
	public class PlayerProfileHelpDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Menu/Prefabs/PlayerProfileHelpDialog";

		public static PlayerProfileHelpDialog Create()
		{
			// The prefab's content must be a PlayerProfileHelpDialog, or the cast gives null and
			// Init throws.
			PlayerProfileHelpDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as PlayerProfileHelpDialog;
			dialog.Init();
			return dialog;
		}
	}
}
