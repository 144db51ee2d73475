using System;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A store item's icon: the icon prefab is loaded under this object in place of the one before,
	/// and the callback gets it (null when there is no such prefab). Icons come from the resources
	/// as the build ships its content; the pack and item are what an asset-bundle build loads by.
	/// </summary>
	public class StoreItemIcon : MonoBehaviour
	{
		private GameObject _icon;

		public void HideCategoryOnIcon(bool hide)
		{
		}

		public void Init(StoreItemRef storeItem, Action<GameObject> onIconAvailable)
		{
			Init(storeItem.Get_icon_large_path(), storeItem.Get_icon_pack_id(), storeItem.item, onIconAvailable);
		}

		public void Init(string iconPath, Action<GameObject> onIconAvailable)
		{
			Init(iconPath, InternedString.Empty, null, onIconAvailable);
		}

		public void Init(string prefab, InternedString packId, EntityRef item, Action<GameObject> onIconAvailable)
		{
			if (_icon != null)
				Destroy(_icon);
			_icon = Utils.LoadAndInstantiate(prefab);
			if (_icon != null)
				_icon.PlaceUnderAndApplyLayer(transform);
			onIconAvailable.InvokeEvent(_icon);
		}
	}
}
