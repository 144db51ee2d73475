/*
 * Opens an explanation dialog whose body is a prefab named by a reference string. Create returns
 * null without building anything when that string is missing or empty, so callers must check the
 * result. The content is loaded before the labels are localized, so labels inside the loaded
 * content are covered before Init.
 */
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class SupportDroneExplanationDialog : ModalDialogContent
	{
		const string RESOURCE_PATH = "GUI/Common/Prefabs/SupportDroneExplanationDialog";
		const string CONTENT_PATH_ID = "sd_explanation_dialog_content_path";

		public static SupportDroneExplanationDialog Create()
		{
			string contentPath = RefUtils.GetStringOrDefault(Env.play.reference, CONTENT_PATH_ID, string.Empty);
			if (string.IsNullOrEmpty(contentPath))
			{
				return null;
			}

			var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as SupportDroneExplanationDialog;
			dialog.InitContent(contentPath);
			dialog.InitLabels();
			dialog.Init();
			
			return dialog;
		}

		private void InitContent(string path)
		{
			var content = Utils.LoadAndInstantiate(path);
			var contentHolderTransform = this.transform.FindChildTransform("Content");
			content.PlaceUnder(contentHolderTransform);
			// Zeroes the local transform so the content sits exactly at the holder's origin at
			// unit scale.
			content.transform.localPosition = UnityEngine.Vector3.zero;
			content.transform.localRotation = UnityEngine.Quaternion.identity;
			content.transform.localScale = UnityEngine.Vector3.one;
		}

		private void InitLabels()
		{
			// Passing true includes inactive children; the font provider is set before each
			// refresh so that the refresh uses it.
			LabelLocalization[] labels = base.GetComponentsInChildren<LabelLocalization>(true);
			
			foreach (LabelLocalization label in labels)
			{
                label.fontProvider = ScreensManager.Instance.FontProvider;
				label.UpdateLocalization();
			}
		}
	}
}
