using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A label's text: set as it is through nonLocalizedText.
	/// </summary>
	public class LabelLocalization : MonoBehaviour
	{
		public string nonLocalizedText { get; set; }
	}
}
