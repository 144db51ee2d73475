using System.Collections.Generic;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A row of reward plates, one for each store item, under the grid. A plate shows the item's
	/// icon and, when amounts are shown, "X" and its amount above one.
	/// </summary>
	public class EventRewards : MonoBehaviour
	{
		private const string DEFAULT_PLATE_RESOURCE_PATH = "GUI/Menu/Prefabs/RewardPartPlate";

		public UIGrid Grid;

		public readonly List<RewardPartPlate> plates = new List<RewardPartPlate>();

		public void Init(List<StoreItemRef> storeItems, bool showAmounts, GameObject platePrefab)
		{
			foreach (RewardPartPlate old in plates)
				Destroy(old.gameObject);
			plates.Clear();

			foreach (StoreItemRef item in storeItems)
			{
				GameObject go = platePrefab != null ? Utils.Instantiate(platePrefab) : Utils.LoadAndInstantiate(DEFAULT_PLATE_RESOURCE_PATH);
				Utils.PlaceUnder(go, Grid.transform);
				RewardPartPlate plate = go.GetComponent<RewardPartPlate>();
				plate.Init(item, showAmounts);
				plates.Add(plate);
			}
			Grid.Reposition();
		}
	}
}
