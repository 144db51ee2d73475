using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The store screen (minimal: G2 owns it): the category it opens on and the item selected.
	/// </summary>
	public class StoreScreen : MonoBehaviour
	{
		private static string _defaultCategoryId;
		private string _selectedId;

		public static void SetupAsDefault(string categoryId)
		{
			_defaultCategoryId = categoryId;
		}

		public void Select(string id)
		{
			_selectedId = id;
		}
	}
}
