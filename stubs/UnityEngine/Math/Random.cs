// Stand-in for UnityEngine.Random: Unity's static random source (int Range excludes max, float Range includes it).
using System;

namespace UnityEngine
{
	public sealed class Random
	{
		static System.Random s_Rng = new System.Random();
		static int s_Seed;

		public static int seed { get { return s_Seed; } set { InitState(value); } }
		public static void InitState(int seed) { s_Seed = seed; s_Rng = new System.Random(seed); }

		public static float value { get { return (float)(s_Rng.Next() / (double)(int.MaxValue - 1)); } }
		public static float Range(float min, float max) { return min + (max - min) * value; }
		public static int Range(int min, int max)
		{
			if (min < max) return min + s_Rng.Next(max - min);
			if (min > max) return min - s_Rng.Next(min - max);
			return min;
		}
		public static Vector2 insideUnitCircle
		{
			get
			{
				float ang = value * Mathf.PI * 2f, r = Mathf.Sqrt(value);
				return new Vector2(Mathf.Cos(ang) * r, Mathf.Sin(ang) * r);
			}
		}
		public static Vector3 onUnitSphere
		{
			get
			{
				float z = Range(-1f, 1f), ang = value * Mathf.PI * 2f, r = Mathf.Sqrt(1f - z * z);
				return new Vector3(Mathf.Cos(ang) * r, Mathf.Sin(ang) * r, z);
			}
		}
		public static Vector3 insideUnitSphere { get { return onUnitSphere * Mathf.Pow(value, 1f / 3f); } }
		public static Quaternion rotation { get { return Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f)); } }
	}
}
