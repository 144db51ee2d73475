using System.Collections.Generic;
using UnityEngine;
using Zenmetor.UIAnimation;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A reward plate of a result dialog, its amount counted up as it appears.
	/// </summary>
	public class RewardPlateAnimated : MonoBehaviour
	{
		private const float COUNT_DURATION = 1.8f;

		public LabelLocalization amountLabel;

		/// <summary>
		/// Makes the plate from the prefab at the next free position (index) and moves the index on.
		/// </summary>
		public static RewardPlateAnimated CreatePlate(ref int index, List<Transform> positions, string resource, long amount)
		{
			GameObject go = Utils.LoadAndInstantiate(resource);
			Utils.PlaceUnder(go, positions[index]);
			index++;
			RewardPlateAnimated plate = go.GetComponent<RewardPlateAnimated>();
			UIAnimationPresets.SetCountAndAnimate(plate.amountLabel, (int)amount, COUNT_DURATION);
			return plate;
		}
	}
}
