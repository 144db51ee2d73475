using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A named set of a room's nodes and spawn actions, chosen by a wave set's NodeSet.
	/// </summary>
	public class UnitNodesSet : MonoBehaviour
	{
	}
}
