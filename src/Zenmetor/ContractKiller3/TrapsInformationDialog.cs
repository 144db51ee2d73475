using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class TrapsInformationDialog : ModalDialogContent
	{
		const string RESOURCE_PATH = "GUI/Common/Prefabs/TrapsInformationDialog";
		public const string DEFAULT_CONTENT_PATH_ID = "traps_info_default_dialog_content_path";

		public LabelLocalization Title;
		public UIScrollView ScrollView;

        /// <summary>
        /// This dialog opens without the scale animation.
        /// </summary>
        public override bool IsScaleAnimationEnabled()
        {
            return false;
        }

		public static TrapsInformationDialog Create()
		{
			TrapsInformationDialog dialog = (TrapsInformationDialog)ModalDialog.CreateFrom(RESOURCE_PATH);

			// Determine what prefab to display from the reference
			string contentPath = Model.RefUtils.GetString(Env.play.reference, DEFAULT_CONTENT_PATH_ID);

			// Load it and put it under the model
			// When no path is set, the dialog still opens, with an empty scroll view.
			if (!string.IsNullOrEmpty(contentPath))
			{
				var content = Utils.LoadAndInstantiate(contentPath);
				TrapsInformationDialogContent dialogContent = content.GetComponent<TrapsInformationDialogContent>();
				// The loaded content re-parents itself under the scroll view inside Init.
				dialogContent.Init(dialog.ScrollView);
			}

			dialog.Init();

			return dialog;
		}
	}
}
