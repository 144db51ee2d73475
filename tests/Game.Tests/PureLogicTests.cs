/*
 * Tests engine helpers that need no booted game: the index-tracking priority queue, interned
 * strings, short packing, the event dispatcher, list resizing and the tutorial-state check. Each
 * test builds its own objects, so no state is shared between them and they can run in any order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SettlersEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.StringInterning;

namespace Game.Tests
{
	public class PureLogicTests
	{
		/// <summary>
		/// Heap element for the queue tests: the queue orders by CompareTo on Cost and writes each
		/// node's heap slot into Index.
		/// </summary>
		private class Node : IIndexedObject, IComparable<Node>
		{
			public int Cost;
			public int Index { get; set; }
			public int CompareTo(Node other) { return Cost.CompareTo(other.Cost); }
		}

		[Fact]
		public void PriorityQueue_PopsTheSmallestAndKeepsIndicesCurrent()
		{
			var queue = new PriorityQueue<Node>();
			var nodes = new[] { 5, 3, 8, 1, 9, 2 }.Select(c => new Node { Cost = c }).ToList();
			foreach (var node in nodes.Take(5))
				queue.Push(node);
			// Push returns the slot the node settles in. Pushing 5, 3, 8, 1, 9 gives the heap
			// [1,3,8,5,9]; 2 enters at slot 5, swaps with its parent 8 at slot 2, stops below 1,
			// so 2 is expected.
			Assert.Equal(2, queue.Push(nodes[5]));
			Assert.Same(nodes[3], queue.Peek());
			Assert.All(nodes, n => Assert.True(n.Index >= 0 && n.Index < queue.Count));

			var popped = new List<int>();
			while (queue.Count > 0)
			{
				var node = queue.Pop();
				// A popped node gets Index -1, so a caller can tell it is no longer queued.
				Assert.Equal(-1, node.Index);
				popped.Add(node.Cost);
			}
			Assert.Equal(new[] { 1, 2, 3, 5, 8, 9 }, popped);
			Assert.Null(queue.Peek());
			// Peek on an empty queue gives null, but Pop throws.
			Assert.Throws<ArgumentOutOfRangeException>(() => queue.Pop());
		}

		[Fact]
		public void PriorityQueue_UpdateMovesAChangedItemToTheFront()
		{
			var queue = new PriorityQueue<Node>();
			var a = new Node { Cost = 1 };
			var b = new Node { Cost = 4 };
			queue.Push(a);
			queue.Push(b);
			// Cost is changed in place while b sits at slot 1, so the heap is out of order until
			// Update sifts b up to slot 0.
			b.Cost = 0;
			queue.Update(b);
			Assert.Equal(0, b.Index);
			Assert.Same(b, queue.Pop());

			// A leaf deeper in the heap moves past its parents, not its list neighbours.
			queue.Pop();
			var nodes = new[] { 1, 5, 2, 6, 7, 3, 4 }.Select(c => new Node { Cost = c }).ToList();
			// The pushes leave the heap as [1,5,2,6,7,3,4]. The 7 at slot 4 becomes 3, swaps with
			// its parent 5 at slot 1 and stays below 1, skipping the 6 beside it in the list.
			nodes.ForEach(n => queue.Push(n));
			nodes[4].Cost = 3;
			queue.Update(nodes[4]);
			Assert.Equal(new[] { 1, 2, 3, 3, 4, 5, 6 }, Enumerable.Range(0, nodes.Count).Select(i => queue.Pop().Cost));
		}

		[Fact]
		public void InternedString_SharesOneReferencePerText()
		{
			// Builds a second string object with the same text, so the asserts show that
			// conversion to InternedString maps equal text to one shared reference.
			string built = new string("gun".ToCharArray());
			InternedString a = "gun";
			InternedString b = built;
			Assert.True(a == b);
			Assert.True(a.Equals(b));
			Assert.Same((string)a, (string)b);
			Assert.Equal(0, a.CompareTo(b));
			Assert.True(((InternedString)"axe").CompareTo(a) < 0);
			Assert.True(InternedString.IsNullOrEmpty(InternedString.Empty));
			Assert.True(InternedString.Null.IsNull());
			// A null InternedString sorts before any text.
			Assert.True(InternedString.Null.CompareTo(a) < 0);

			// Setting _value directly skips interning: == then tells the values apart despite
			// equal text, while GetHashCode still agrees, so hashing follows the text.
			var bypass = new InternedString { _value = new string("gun".ToCharArray()) };
			Assert.False(a == bypass);
			Assert.Equal(a.GetHashCode(), bypass.GetHashCode());
		}

		[Fact]
		public void BitwiseUtils_PacksTwoSignedShorts()
		{
			int packed = BitwiseUtils.PackTwoShorts(-1, 2);
			// The first short fills the low 16 bits and the second the high 16: -1 gives 0xFFFF
			// and 2 gives 0x0002, so 0x0002FFFF.
			Assert.Equal(0x0002FFFF, packed);
			Assert.Equal(-1, BitwiseUtils.GetFirstShort(packed));
			Assert.Equal(2, BitwiseUtils.GetSecondShort(packed));
			// The sign of a negative second short survives unpacking.
			Assert.Equal(-300, BitwiseUtils.GetSecondShort(BitwiseUtils.PackTwoShorts(7, -300)));
		}

		[Fact]
		public void EventDispatcher_CallsListenersInOrder()
		{
			var dispatcher = new EventDispatcher<int>();
			var calls = new List<string>();
			EventDispatcher<int>.Listener first = v => calls.Add("first" + v);
			dispatcher.AddListener(first);
			dispatcher.AddListener(v => calls.Add("second" + v));
			dispatcher.Dispatch(1);
			dispatcher.RemoveListener(first);
			dispatcher.Dispatch(2);
			Assert.Equal(new[] { "first1", "second1", "second2" }, calls);
			// A null listener is rejected with InvalidOperationException rather than stored.
			Assert.Throws<InvalidOperationException>(() => dispatcher.AddListener(null));
			dispatcher.Clear();
			dispatcher.Dispatch(3);
			// After Clear, dispatching reaches no one, so the count stays at the three earlier
			// calls.
			Assert.Equal(3, calls.Count);
		}

		[Fact]
		public void ListUtils_ResizeOnlyGrows()
		{
			var list = new List<string> { "a" };
			// Growing pads with default values (null here), and the smaller size asked for later
			// leaves the list untouched.
			list.Resize(3);
			Assert.Equal(new[] { "a", null, null }, list);
			list.Resize(1);
			Assert.Equal(3, list.Count);
			// StringSet matching is case-sensitive: "a" is not found in a set holding "A".
			Assert.DoesNotContain("a", new StringSet { "A" });
		}

		[Fact]
		public void GameVersionUtils_TreatsUnreadableTutorialDataAsInProgress()
		{
			var state = new GameState();
			// A GameState with no TutorialData counts as unknown, so the tutorial is taken to
			// still be running.
			Assert.True(GameVersionUtils.TutorialIsInProgressOrInUnknownState(state));
			state.TutorialData = new TutorialData { step = TutorialData.Step.BaseWithUpgrade };
			Assert.True(GameVersionUtils.TutorialIsInProgressOrInUnknownState(state));
			state.TutorialData.step = TutorialData.Step.Cheat_All;
			// Only a finished step such as Cheat_All makes the check return false; BaseWithUpgrade
			// still counts as in progress.
			Assert.False(GameVersionUtils.TutorialIsInProgressOrInUnknownState(state));
		}
	}
}
