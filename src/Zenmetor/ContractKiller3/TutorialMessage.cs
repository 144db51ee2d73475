using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The tutorial HUD's message box: its label shows the current hint.
	/// </summary>
	[RequireComponent(typeof(UILabel))]
	public class TutorialMessage : MonoBehaviour
	{
		public UILabel Label
		{
			get { return GetComponent<UILabel>(); }
		}

		public void Show(string text)
		{
			Label.text = text;
			gameObject.SetActive(true);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}
	}
}
