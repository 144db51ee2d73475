/*
 * Runs small engine-side helpers under the EngineTest host. They cover null-safe delegate calls,
 * weighted random picks, "key:value,key:value" packing, string utilities, a Unity-aware null
 * check, a list that defers edits, and curve control points.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class LangUtilsTests : EngineTest
	{
		private enum Colour { Red, Green, Blue }

		[Fact]
		public void InvokeEvent_CallsTheDelegateInExtensionFormAndSkipsNull()
		{
			int got = 0;
			Action<int> set = v => got = v;
			set.InvokeEvent(7);
			Assert.Equal(7, got);

			Action none = null;
			none.InvokeEvent();
		}

		[Fact]
		public void GetRandomByWeights_PicksOnlyWeightedKeys()
		{
			var weights = new Dictionary<string, float> { { "never", 0f }, { "always", 3f } };
			for (int i = 0; i < 50; i++)
				Assert.Equal("always", weights.GetRandomByWeights());
		}

		[Fact]
		public void PackedDictionary_RoundTripsAndRejectsAPairWithoutColon()
		{
			var data = new Dictionary<string, int> { { "gold", 5 }, { "cash", 12 } };
			string packed = LangUtils.PackDictionaryToString(data);
			Assert.Equal("gold:5,cash:12", packed);
			Assert.Equal(data, LangUtils.UnPackDictionaryFromString(packed, int.Parse));
			Assert.Empty(LangUtils.UnPackDictionaryFromString<int>(null, int.Parse));
			// Text with no colon makes the unpacker index past the split pair, so it throws rather
			// than returning a partial dictionary.
			Assert.Throws<IndexOutOfRangeException>(() => LangUtils.UnPackDictionaryFromString("gold", int.Parse));
		}

		[Fact]
		public void StringHelpers()
		{
			Assert.Equal(Colour.Blue, LangUtils.StringToEnum<Colour>("blue"));
			// "max", "ammo" and "count" give M, A and C. The underscore and the double space both
			// split words without adding a letter.
			Assert.Equal("MAC", LangUtils.AsAbbreviature("max_ammo  count"));
			Assert.Equal("a(b)c", "(a(b)c)".ExtractSubtringInBrackets("(", ")"));
			Assert.Equal(string.Empty, ")a(".ExtractSubtringInBrackets("(", ")"));
			Assert.Equal("Dialog", "Prefabs/UI/Dialog".ShortResourcePath());
			Assert.Equal(string.Empty, ((string)null).ShortResourcePath());
			Assert.Equal("1-2", LangUtils.JoinToString(new[] { 1, 2 }, i => i.ToString(), "-"));
		}

		[Fact]
		public void Assert_RejectsNullDestroyedObjectsAndValueTypes()
		{
			var go = new GameObject("kept");
			Assert.Same(go, LangUtils.Assert(go, "missing"));
			UnityEngine.Object.DestroyImmediate(go);
			// After DestroyImmediate the reference is still non-null in C#, but the Unity object
			// compares equal to null, and Assert must throw. A value type is refused as well.
			Assert.Throws<Exception>(() => LangUtils.Assert(go, "missing"));
			Assert.Throws<Exception>(() => LangUtils.Assert<string>(null, "missing"));
			Assert.Throws<Exception>(() => LangUtils.Assert(3, "value"));
		}

		[Fact]
		public void CachedList_DefersEditsWhileLocked()
		{
			var list = new CachedList<int>();
			list.Add(1);
			list.Lock();
			list.Add(2);
			list.Remove(1);
			list.Add(3);
			list.Remove(3);
			// While locked, edits are queued and the visible list stays {1}. Unlock applies them
			// in order (add 2, remove 1, add 3, remove 3), which leaves {2}.
			Assert.Equal(new[] { 1 }, list);
			list.Unlock();
			Assert.Equal(new[] { 2 }, list);
		}

		[Fact]
		public void CurveUtil_AddsTwoControlPointsPerSegment()
		{
			var points = new[] { Vector3.zero, new Vector3(3, 0, 0), new Vector3(3, 30, 0) };
			var curve = CurveUtil.OffsetTripleCurve(points, 2f);
			// Three points make two segments, and each gains two inner points. On the 3-long first
			// segment they land at 1 and 2, not 2 from each end. On the 30-long second they sit 2
			// from each end (2 and 28). An offset of 0 returns the input array itself.
			// SimpleTripleCurve places index 3 a third of the way along the second segment (10).
			Assert.Equal(6, curve.Length);
			Assert.Equal(new Vector3(1, 0, 0), curve[1]);
			Assert.Equal(new Vector3(2, 0, 0), curve[2]);
			Assert.Equal(new Vector3(3, 2, 0), curve[3]);
			Assert.Equal(new Vector3(3, 28, 0), curve[4]);
			Assert.Equal(points[2], curve[5]);
			Assert.Same(points, CurveUtil.OffsetTripleCurve(points, 0f));
			Assert.Equal(new Vector3(3, 10, 0), CurveUtil.SimpleTripleCurve(points)[3]);
		}
	}
}
