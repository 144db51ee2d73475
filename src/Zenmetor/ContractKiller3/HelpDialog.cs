using UnityEngine;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A help dialog: a localised title over the help content, a prefab loaded under the content
	/// holder.
	/// </summary>
	public class HelpDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Common/Prefabs/HelpDialog";

		public LabelLocalization Title;
		public Transform Content;

		public static HelpDialog Create(string contentPath, string titleId)
		{
			HelpDialog dialog = (HelpDialog)ModalDialog.CreateFrom(RESOURCE_PATH);
			dialog.Title.localizedText = new LocalizedString(titleId);
			GameObject content = Utils.LoadAndInstantiate(contentPath);
			if (content != null)
				content.PlaceUnderAndApplyLayer(dialog.Content);
			dialog.Init();
			return dialog;
		}
	}
}
