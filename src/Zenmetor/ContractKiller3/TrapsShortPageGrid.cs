using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The catalogue's traps with a player's level of each, a label each named after the trap.
	/// </summary>
	[RequireComponent(typeof(UIGrid))]
	public class TrapsShortPageGrid : MonoBehaviour
	{
		/// <summary>
		/// With no profile every trap is at level 0.
		/// </summary>
		public void Init()
		{
			Init(null);
		}

		public void Init(IUserProfileData profileData)
		{
			UIGrid grid = GetComponent<UIGrid>();
			grid.transform.DestroyChildren();
			foreach (TrapRef trap in Env.play.reference.GetAll<TrapRef>())
			{
				GameObject go = new GameObject(trap.id);
				go.PlaceUnderAndApplyLayer(grid.transform);
				go.AddComponent<LabelLocalization>().nonLocalizedText = (profileData == null ? 0 : profileData.GetTrapLevel(trap.id)).ToString();
			}
			grid.Reposition();
		}
	}
}
