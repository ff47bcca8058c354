// Stand-in for UnityEngine.Random: Unity's static random source (int Range excludes max).
namespace UnityEngine
{
	public sealed class Random
	{
		static System.Random s_Rng = new System.Random();

		public static int Range(int min, int max)
		{
			if (min < max) return min + s_Rng.Next(max - min);
			if (min > max) return min - s_Rng.Next(min - max);
			return min;
		}
	}
}
