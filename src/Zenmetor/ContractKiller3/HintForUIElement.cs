using UnityEngine;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A hint shown beside a widget, with a localized text.
	/// </summary>
	public class HintForUIElement : MonoBehaviour
	{
		private const string RESOURCE_PATH = "GUI/Common/Prefabs/HintForUIElement";

		public LabelLocalization Text;

		public static HintForUIElement ShowHint(UIWidget target, string lid)
		{
			HintForUIElement hint = Utils.LoadAndInstantiate(RESOURCE_PATH).GetComponent<HintForUIElement>();
			Utils.PlaceUnderAndApplyLayer(hint.gameObject, target.transform);
			hint.Text.nonLocalizedText = Strings.GetString(lid);
			return hint;
		}
	}
}
