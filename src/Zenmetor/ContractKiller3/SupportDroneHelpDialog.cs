/*
 * Opens the shared help dialog with content whose path comes from a reference string, titled by
 * the LID_SUPPORT_DRONE_HELP text id.
 */
namespace Zenmetor.ContractKiller3
{
	public class SupportDroneHelpDialog : HelpDialog
	{
		const string CONTENT_PATH_ID = "suppport_drone_dialog_content_path";

		public static new HelpDialog Create()
		{
			// path to the ref
			string helpContentPath = Model.RefUtils.GetString(Env.play.reference, CONTENT_PATH_ID);

			// create the dialog
			return HelpDialog.Create(helpContentPath, "LID_SUPPORT_DRONE_HELP");
		}
	}
}
