/*
 * Checks the small Unity helpers used across the game: transform setters, child destruction, enum
 * and collection extensions, the WaitFor coroutine, the FrameTimeAdjuster singleton and
 * BonesReplacer. Each test builds its own GameObjects in the booted engine. It advances frames
 * with Engine.RunFrame(s) where Unity defers work to the end of a frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;

namespace Game.Tests
{
	public class UnityHelpersTests : EngineTest
	{
		/// <summary>
		/// Three values, so the test can see Next wrap from Last back to A.
		/// </summary>
		private enum Cycle { A, B, Last }

		/// <summary>
		/// StartCoroutine needs a MonoBehaviour, and this empty one serves as the host.
		/// </summary>
		private class Runner : MonoBehaviour
		{
		}

		[Fact]
		public void TransformSetters_ChangeOneAxisInWorldOrLocalSpace()
		{
			var parent = new GameObject("parent").transform;
			parent.position = new Vector3(10, 0, 0);
			var child = new GameObject("child").transform;
			child.parent = parent;

			// The setters return the transform so calls chain. SetX sets world x: with the parent
			// at 10, world x 4 gives local x -6.
			child.SetLocalPosition(1, 2, 3).SetX(4);
			Assert.Equal(new Vector3(-6, 2, 3), child.localPosition);
			child.SetLocalZ(9).SetLocalScale(2);
			Assert.Equal(new Vector3(4, 2, 9), child.position);
			Assert.Equal(new Vector3(2, 2, 2), child.localScale);

			// Reset returns local position to zero and scale to one.
			child.Reset();
			Assert.Equal(Vector3.zero, child.localPosition);
			Assert.Equal(Vector3.one, child.localScale);
		}

		[Fact]
		public void DestroyChildren_DetachesAtOnceAndDestroysAtFrameEnd()
		{
			var parent = new GameObject("parent").transform;
			var children = Enumerable.Range(0, 3).Select(i => new GameObject("c" + i)).ToList();
			children.ForEach(c => c.transform.parent = parent);

			// Children are detached and deactivated at once, but only destroyed when the frame
			// ends.
			parent.DestroyChildren();
			Assert.Equal(0, parent.childCount);
			Assert.All(children, c => Assert.False(c.activeSelf));
			Engine.RunFrame();
			// Unity's == reports true for destroyed objects.
			Assert.All(children, c => Assert.True(c == null));
		}

		[Fact]
		public void EnumerableHelpers()
		{
			Assert.Equal(Cycle.B, Cycle.A.Next());
			Assert.Equal(Cycle.A, Cycle.Last.Next());
			// Zip stops at the shorter sequence, so the third number is dropped.
			Assert.Equal(new[] { "1a", "2b" }, UnityExtensions.Zip(new[] { 1, 2, 3 }, new[] { "a", "b" }, (n, s) => n + s));
			// A null source is rejected as soon as Zip is called, not when the result is
			// enumerated.
			Assert.Throws<ArgumentNullException>(() => UnityExtensions.Zip<int, int, int>(null, new int[0], (a, b) => a));
			// An empty list yields the element type's default, here null.
			Assert.Null(new List<string>().GetRandom());
			Assert.Equal(5, new List<int> { 5 }.GetRandom());
		}

		[Fact]
		public void CoroutineUtils_WaitFor_CallsBackAfterTheDelay()
		{
			var runner = new GameObject("runner").AddComponent<Runner>();
			bool done = false;
			runner.StartCoroutine(CoroutineUtils.WaitFor(0.2f, () => done = true));
			Engine.RunFrames(3);
			Assert.False(done);
			Engine.RunFrames(2);
			Assert.True(done);

			// The argument check runs only when the iterator is first advanced, not when WaitFor
			// is called.
			IEnumerator noCallback = CoroutineUtils.WaitFor(-1f, null);
			Assert.Throws<ArgumentNullException>(() => noCallback.MoveNext());
		}

		[Fact]
		public void FrameTimeAdjuster_IsOneObjectThatCyclesTheFrameDelay()
		{
			var adjuster = FrameTimeAdjuster.GetInstance();
			Assert.Same(adjuster, FrameTimeAdjuster.GetInstance());

			adjuster.CycleFrameTime();
			var watch = Stopwatch.StartNew();
			Engine.RunFrame();
			// After one cycle a frame takes at least 100 ms; three further cycles bring it back
			// under 100 ms.
			Assert.True(watch.ElapsedMilliseconds >= 100);

			for (int i = 0; i < 3; i++)
				adjuster.CycleFrameTime();
			watch.Restart();
			Engine.RunFrame();
			Assert.True(watch.ElapsedMilliseconds < 100);

			// Destroying the instance's object lets GetInstance create a new one.
			UnityEngine.Object.Destroy(adjuster.gameObject);
			Engine.RunFrame();
			Assert.NotSame(adjuster, FrameTimeAdjuster.GetInstance());
		}

		[Fact]
		public void BonesReplacer_RebindsSkinsToTheSourceBonesOfTheSameName()
		{
			var source = new GameObject("source");
			var sourceHips = new GameObject("hips").transform;
			sourceHips.parent = source.transform;
			var sourceHand = new GameObject("hand").transform;
			sourceHand.parent = sourceHips;

			var target = new GameObject("target");
			var skin = new GameObject("skin").AddComponent<SkinnedMeshRenderer>();
			skin.transform.parent = target.transform;
			skin.gameObject.SetActive(false);
			var hips = new GameObject("hips").transform;
			var hand = new GameObject("hand").transform;
			// A null slot in the bone array must stay null after rebinding.
			skin.bones = new[] { hand, null, hips };
			skin.rootBone = hips;

			var map = BonesReplacer.GetBonesMap(source);
			// The map includes the source root under its own name.
			Assert.Same(source.transform, map["source"]);
			BonesReplacer.ReplaceBones(target, source, map);

			Assert.Equal(new[] { sourceHand, null, sourceHips }, skin.bones);
			Assert.Same(sourceHips, skin.rootBone);
			// ReplaceBones also re-parents the skin under the source object.
			Assert.Same(source.transform, skin.transform.parent);

			// A bone with no same-named bone in the source makes ReplaceBones throw
			// KeyNotFoundException.
			skin.bones = new[] { new GameObject("tail").transform };
			skin.transform.parent = target.transform;
			Assert.Throws<KeyNotFoundException>(() => BonesReplacer.ReplaceBones(target, source, map));
		}
	}
}
