// Part of the Unity engine stand-in: profiler, curves, screen, device id and layers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Profiler
	{
		static uint Clamp(long bytes) => (uint)Math.Min(Math.Max(bytes, 0L), uint.MaxValue);
		public static uint GetMonoHeapSize() => Clamp(Math.Max(GC.GetGCMemoryInfo().HeapSizeBytes, GC.GetTotalMemory(false)));
		public static uint GetMonoUsedSize() => Clamp(GC.GetTotalMemory(false));
	}

	public struct Keyframe
	{
		public float time { get; set; }
		public float value { get; set; }

		public Keyframe(float time, float value) : this() => (this.time, this.value) = (time, value);

		public Keyframe(float time, float value, float inTangent, float outTangent) : this(time, value)
		{
		}
	}

	// Evaluates linearly between keys (tangents are not kept), clamped at both ends.
	public class AnimationCurve
	{
		readonly List<Keyframe> list = new List<Keyframe>();

		public AnimationCurve(params Keyframe[] keys) => this.keys = keys;

		public Keyframe[] keys
		{
			get { return list.ToArray(); }
			set
			{
				list.Clear();
				list.AddRange(value ?? new Keyframe[0]);
				list.Sort((a, b) => a.time.CompareTo(b.time));
			}
		}

		public int AddKey(Keyframe key)
		{
			int i = list.FindIndex(k => k.time >= key.time);
			if (i >= 0 && list[i].time == key.time) return -1;
			list.Insert(i < 0 ? list.Count : i, key);
			return i < 0 ? list.Count - 1 : i;
		}

		public float Evaluate(float t)
		{
			int i = list.FindIndex(k => k.time >= t);
			if (i < 0) return list.Count == 0 ? 0f : list[list.Count - 1].value;
			return i == 0 ? list[0].value : Mathf.Lerp(list[i - 1].value, list[i].value, Mathf.InverseLerp(list[i - 1].time, list[i].time, t));
		}
	}

	public static class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;

		public static void SetResolution(int w, int h, bool fullscreen) => (width, height) = (w, h);
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier => "standin-" + Environment.MachineName.Aggregate(2166136261u, (h, c) => (h ^ c) * 16777619u).ToString("x8");
	}

	// The project's layers: Unity's built-in ones and the game's own (names from the game's code; the numbers are the stand-in's).
	public struct LayerMask
	{
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "HUD", "Overlay", "Ally" };

		// -1 for a name that is not a layer, as in Unity.
		public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(names, layerName);
	}
}
