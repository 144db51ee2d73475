using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace NGUIControlsLibrary
{
	/// <summary>
	/// A row of tabs, its TabControlItem children: one is selected at a time; a tapped tab selects
	/// itself and runs its onSelect.
	/// </summary>
	public class TabControl : MonoBehaviour
	{
		public List<TabControlItem> Items
		{
			get { return GetComponentsInChildren<TabControlItem>(true).ToList(); }
		}

		public void SelectItem(TabControlItem item, bool notify)
		{
			foreach (var other in Items)
			{
				other.SetSelected(other == item);
			}

			if (notify)
			{
				EventDelegate.Execute(item.onSelect);
			}
		}
	}

	public class TabControlItem : MonoBehaviour
	{
		public List<EventDelegate> onSelect = new List<EventDelegate>();

		public bool IsSelected { get; private set; }

		public void SetSelected(bool selected)
		{
			IsSelected = selected;
		}

		private void OnClick()
		{
			GetComponentInParent<TabControl>().SelectItem(this, true);
		}
	}
}
