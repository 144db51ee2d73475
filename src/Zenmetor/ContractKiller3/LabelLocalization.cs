using UnityEngine;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A label's text: by localisation id, looked up in the strings table when it wakes and on each
	/// UpdateLocalization, or set as it is through nonLocalizedText. A font provider, once given, is
	/// the label's font from the next UpdateLocalization.
	/// </summary>
	[RequireComponent(typeof(UILabel))]
	public class LabelLocalization : MonoBehaviour
	{
		[SerializeField]
		private string localizationId;

		public UIFont fontProvider;

		public UILabel label
		{
			get { return GetComponent<UILabel>(); }
		}

		/// <summary>
		/// The text shown; setting it drops the localisation id.
		/// </summary>
		public string nonLocalizedText
		{
			get { return label.text; }
			set
			{
				localizationId = null;
				label.text = value;
			}
		}

		public LocalizedString localizedText
		{
			set
			{
				localizationId = value.id;
				UpdateLocalization();
			}
		}

		private void Awake()
		{
			UpdateLocalization();
		}

		public void UpdateLocalization()
		{
			if (fontProvider != null)
				label.bitmapFont = fontProvider;
			if (!string.IsNullOrEmpty(localizationId))
				label.text = Strings.GetString(localizationId);
		}
	}
}
