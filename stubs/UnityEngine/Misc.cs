// Part of the Unity engine stand-in: profiler, curves, screen, input, device facts, quality settings and layers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Profiler
	{
		public static bool enabled { get; set; }
		static uint Clamp(long bytes) => (uint)Math.Min(Math.Max(bytes, 0L), uint.MaxValue);
		public static uint GetMonoHeapSize() => Clamp(Math.Max(GC.GetGCMemoryInfo().HeapSizeBytes, GC.GetTotalMemory(false)));
		public static uint GetMonoUsedSize() => Clamp(GC.GetTotalMemory(false));
		public static uint usedHeapSize => GetMonoUsedSize();
		public static uint GetTotalAllocatedMemory() => GetMonoUsedSize();
		public static uint GetTotalReservedMemory() => GetMonoHeapSize();

		public static void BeginSample(string name)
		{
		}

		public static void EndSample()
		{
		}
	}

	public struct Keyframe
	{
		public float time { get; set; }
		public float value { get; set; }
		public float inTangent { get; set; }
		public float outTangent { get; set; }

		public Keyframe(float time, float value) : this(time, value, 0f, 0f)
		{
		}

		public Keyframe(float time, float value, float inTangent, float outTangent) : this() => (this.time, this.value, this.inTangent, this.outTangent) = (time, value, inTangent, outTangent);
	}

	// Evaluates linearly between keys (tangents are kept but not used), clamped at both ends.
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

		public int length => list.Count;
		public Keyframe this[int index] => list[index];

		public int AddKey(Keyframe key)
		{
			int i = list.FindIndex(k => k.time >= key.time);
			if (i >= 0 && list[i].time == key.time) return -1;
			list.Insert(i < 0 ? list.Count : i, key);
			return i < 0 ? list.Count - 1 : i;
		}

		public int AddKey(float time, float value) => AddKey(new Keyframe(time, value));
		public void RemoveKey(int index) => list.RemoveAt(index);

		public float Evaluate(float t)
		{
			int i = list.FindIndex(k => k.time >= t);
			if (i < 0) return list.Count == 0 ? 0f : list[list.Count - 1].value;
			return i == 0 ? list[0].value : Mathf.Lerp(list[i - 1].value, list[i].value, Mathf.InverseLerp(list[i - 1].time, list[i].time, t));
		}

		public static AnimationCurve Linear(float t0, float v0, float t1, float v1)
		{
			float slope = (v1 - v0) / (t1 - t0);
			return new AnimationCurve(new Keyframe(t0, v0, 0f, slope), new Keyframe(t1, v1, slope, 0f));
		}

		public static AnimationCurve EaseInOut(float t0, float v0, float t1, float v1) => new AnimationCurve(new Keyframe(t0, v0), new Keyframe(t1, v1));
	}

	public enum ScreenOrientation
	{
		Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = LandscapeLeft
	}

	public static class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		public static float dpi { get; set; } = 160f;
		public static bool fullScreen { get; set; } = true;
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
		public static int sleepTimeout { get; set; } = -2;

		public static void SetResolution(int w, int h, bool fullscreen) => (width, height, fullScreen) = (w, h, fullscreen);
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Delete = 127,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt, Menu = 319,
		Mouse0 = 323, Mouse1, Mouse2
	}

	public enum TouchPhase
	{
		Began, Moved, Stationary, Ended, Canceled
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
		public int tapCount { get; set; }
	}

	// No device: nothing is ever pressed or touched.
	public static class Input
	{
		public static bool anyKey => false;
		public static bool anyKeyDown => false;
		public static Vector3 mousePosition => Vector3.zero;
		public static int touchCount => 0;
		public static Touch[] touches => new Touch[0];
		public static bool multiTouchEnabled { get; set; } = true;
		public static bool GetKey(KeyCode key) => false;
		public static bool GetKeyDown(KeyCode key) => false;
		public static bool GetKeyUp(KeyCode key) => false;
		public static bool GetMouseButton(int button) => false;
		public static bool GetMouseButtonDown(int button) => false;
		public static bool GetMouseButtonUp(int button) => false;
		public static Touch GetTouch(int index) => default(Touch);
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier => "standin-" + Environment.MachineName.Aggregate(2166136261u, (h, c) => (h ^ c) * 16777619u).ToString("x8");

		public static string deviceModel => "Stand-in Device";
		public static string deviceName => Environment.MachineName;
		public static string operatingSystem => "Android OS (stand-in)";
		public static int systemMemorySize => 2048;
		public static int graphicsMemorySize => 512;
		public static int processorCount => Environment.ProcessorCount;
		public static string graphicsDeviceName => "Stand-in GPU";
		public static bool supportsImageEffects => true;
	}

	public static class QualitySettings
	{
		static int level = 3;

		public static string[] names => new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
		public static int antiAliasing { get; set; }
		public static int vSyncCount { get; set; } = 1;
		public static float shadowDistance { get; set; } = 50f;
		public static int GetQualityLevel() => level;
		public static void SetQualityLevel(int index) => level = Mathf.Clamp(index, 0, names.Length - 1);
	}

	// The project's layers: Unity's built-in ones and the game's own (names from the game's code; the numbers are the stand-in's).
	public struct LayerMask
	{
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "HUD", "Overlay", "Ally" };

		// -1 for a name that is not a layer, as in Unity.
		public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(names, layerName);
	}
}
