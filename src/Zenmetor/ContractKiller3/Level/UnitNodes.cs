using System.Collections.Generic;
using System.Linq;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// What a node must be to be picked.
	/// </summary>
	public interface INodeSpecification
	{
		bool IsSatisfiedBy(UnitNode node);
	}

	/// <summary>
	/// A player node of the given type.
	/// </summary>
	public class NodePlayerTypeSpecification : INodeSpecification
	{
		private readonly PlayerNode.NodeType _type;

		public NodePlayerTypeSpecification(PlayerNode.NodeType type)
		{
			_type = type;
		}

		public bool IsSatisfiedBy(UnitNode node)
		{
			PlayerNode playerNode = node as PlayerNode;
			return playerNode != null && playerNode.type == _type;
		}
	}

	/// <summary>
	/// A room's nodes.
	/// </summary>
	public class UnitNodes
	{
		private readonly List<UnitNode> _nodes;

		public UnitNodes(IEnumerable<UnitNode> nodes)
		{
			_nodes = new List<UnitNode>(nodes);
		}

		/// <summary>
		/// The first node that meets the specification; null when none does.
		/// </summary>
		public UnitNode Get(INodeSpecification specification)
		{
			return _nodes.FirstOrDefault(specification.IsSatisfiedBy);
		}
	}
}
