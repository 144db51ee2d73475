/*
 * Prepares the traps help content. Init moves it under a scroll view, localizes its labels and
 * resets the view. Start later assigns a loaded traps atlas to two sprites.
 */
using UnityEngine;
using Zenmetor.AssetBundleManager;

namespace Zenmetor.ContractKiller3
{
	public class TrapsInformationDialogContent : MonoBehaviour
	{
	    const string TRAPS_ATLAS = "Assets/AssetBundles/Store/Traps/TrapsAtlas/TrapsAtlas.prefab";

	    public UISprite bandledTrap03;
	    public UISprite bandledTrap01;
	    public void Start()
	    {
	        GameObject atlasInstance = Utils.LoadAndInstantiate(TRAPS_ATLAS);
            UIAtlas trapsAtlas = atlasInstance.GetComponent<UIAtlas>();
            this.bandledTrap01.atlas = trapsAtlas;
            this.bandledTrap03.atlas = trapsAtlas;
	    }
        public void Init(UIScrollView scrollView)
		{
			base.transform.parent = scrollView.transform;

			LabelLocalization[] labels = base.GetComponentsInChildren<LabelLocalization>(true);
			foreach (LabelLocalization label in labels)
			{
                label.fontProvider = ScreensManager.Instance.FontProvider;
				label.UpdateLocalization();
			}

			// The panel is marked static and refreshed once after the labels change; then the view
			// is scrolled back to its start.
			scrollView.panel.widgetsAreStatic = true;
			scrollView.panel.Refresh();

			scrollView.ResetPosition();
		}
	}
}
