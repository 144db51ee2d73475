using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A point of a room that units stand on or move through, with its links on to other nodes.
	/// </summary>
	public class UnitNode : MonoBehaviour
	{
		/// <summary>
		/// How far back from the player's way in the node stands; 0 is the front line.
		/// </summary>
		public int Frontline;

		/// <summary>
		/// A node only passed through on the way to another.
		/// </summary>
		public bool IsTransitional;

		public readonly List<UnitLink> Links = new List<UnitLink>();

		public static void Connect(UnitNode from, UnitNode to)
		{
			from.Links.Add(new UnitLink(to));
		}
	}

	/// <summary>
	/// A way from one node to another: walked on the nav mesh unless UseNavMesh is off.
	/// </summary>
	public class UnitLink
	{
		public UnitLink(UnitNode linkedNode)
		{
			LinkedNode = linkedNode;
			UseNavMesh = true;
		}

		public UnitNode LinkedNode { get; private set; }
		public bool UseNavMesh { get; set; }
	}
}
