// Part of the Unity engine stand-in: float maths helpers and the random number source.
using System;
using System.Linq;

namespace UnityEngine
{
	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Infinity = float.PositiveInfinity;
		public const float NegativeInfinity = float.NegativeInfinity;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;
		public static readonly float Epsilon = float.Epsilon;

		public static float Abs(float f) => Math.Abs(f);
		public static int Abs(int v) => Math.Abs(v);
		public static float Min(float a, float b) => a < b ? a : b;
		public static int Min(int a, int b) => a < b ? a : b;
		public static float Max(float a, float b) => a > b ? a : b;
		public static int Max(int a, int b) => a > b ? a : b;

		public static float Min(params float[] values) => values.Length == 0 ? 0f : values.Min();
		public static int Min(params int[] values) => values.Length == 0 ? 0 : values.Min();
		public static float Max(params float[] values) => values.Length == 0 ? 0f : values.Max();
		public static int Max(params int[] values) => values.Length == 0 ? 0 : values.Max();
		public static float Clamp(float v, float min, float max) => v < min ? min : (v > max ? max : v);
		public static int Clamp(int v, int min, int max) => v < min ? min : (v > max ? max : v);
		public static float Clamp01(float v) => Clamp(v, 0f, 1f);
		public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
		public static float LerpAngle(float a, float b, float t) => a + DeltaAngle(a, b) * Clamp01(t);
		public static float InverseLerp(float a, float b, float v) => a != b ? Clamp01((v - a) / (b - a)) : 0f;
		public static float MoveTowards(float current, float target, float maxDelta) => Math.Abs(target - current) <= maxDelta ? target : current + Sign(target - current) * maxDelta;
		public static float Sign(float f) => f >= 0f ? 1f : -1f;
		public static float Sqrt(float f) => (float)Math.Sqrt(f);
		public static float Pow(float f, float p) => (float)Math.Pow(f, p);
		public static float Sin(float f) => (float)Math.Sin(f);
		public static float Cos(float f) => (float)Math.Cos(f);
		public static float Tan(float f) => (float)Math.Tan(f);
		public static float Atan(float f) => (float)Math.Atan(f);
		public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
		public static float Asin(float f) => (float)Math.Asin(f);
		public static float Acos(float f) => (float)Math.Acos(f);
		public static float Exp(float f) => (float)Math.Exp(f);
		public static float Log(float f) => (float)Math.Log(f);
		public static float Log(float f, float p) => (float)Math.Log(f, p);
		public static float Log10(float f) => (float)Math.Log10(f);
		public static float Floor(float f) => (float)Math.Floor(f);
		public static float Ceil(float f) => (float)Math.Ceiling(f);
		public static float Round(float f) => (float)Math.Round(f);
		public static int FloorToInt(float f) => (int)Math.Floor(f);
		public static int CeilToInt(float f) => (int)Math.Ceiling(f);
		public static int RoundToInt(float f) => (int)Math.Round(f);
		public static bool Approximately(float a, float b) => Math.Abs(b - a) < Math.Max(1E-06f * Math.Max(Math.Abs(a), Math.Abs(b)), Epsilon * 8f);
		public static float Repeat(float t, float length) => Clamp(t - Floor(t / length) * length, 0f, length);

		public static float PingPong(float t, float length) => length - Math.Abs(Repeat(t, length * 2f) - length);

		public static float SmoothStep(float from, float to, float t)
		{
			t = Clamp01(t);
			return from + (to - from) * t * t * (3f - 2f * t);
		}

		public static float DeltaAngle(float current, float target)
		{
			float d = Repeat(target - current, 360f);
			return d > 180f ? d - 360f : d;
		}

		public static bool IsPowerOfTwo(int v) => v > 0 && (v & (v - 1)) == 0;

		public static int NextPowerOfTwo(int v)
		{
			v--;
			v |= v >> 1;
			v |= v >> 2;
			v |= v >> 4;
			v |= v >> 8;
			v |= v >> 16;
			return v + 1;
		}

		public static int ClosestPowerOfTwo(int v)
		{
			int next = NextPowerOfTwo(v);
			int prev = next >> 1;
			return v - prev < next - v ? prev : next;
		}
	}

	public static class Random
	{
		static int currentSeed = Environment.TickCount;
		static System.Random rng = new System.Random(currentSeed);

		public static int seed { get { return currentSeed; } set { InitState(value); } }

		public static void InitState(int s)
		{
			currentSeed = s;
			rng = new System.Random(s);
		}

		public static float value => (float)rng.NextDouble();
		public static float Range(float min, float max) => min + (max - min) * value;
		public static int Range(int min, int max) => min >= max ? min : rng.Next(min, max);

		static float Gauss() => (float)(Math.Sqrt(-2.0 * Math.Log(1.0 - rng.NextDouble())) * Math.Cos(2.0 * Math.PI * rng.NextDouble()));
		public static Vector3 onUnitSphere => new Vector3(Gauss(), Gauss(), Gauss()).normalized;
		public static Vector3 insideUnitSphere => onUnitSphere * (float)Math.Pow(value, 1.0 / 3.0);
		public static Vector2 insideUnitCircle => new Vector2(Gauss(), Gauss()).normalized * Mathf.Sqrt(value);
	}
}
