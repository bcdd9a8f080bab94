// Stand-in for UnityEngine.Random (Unity is not available here): a real generator.
namespace UnityEngine
{
	public class Random
	{
		static System.Random s_Random = new System.Random();

		// max exclusive
		public static int Range(int min, int max) { return max <= min ? min : s_Random.Next(min, max); }

		// max inclusive
		public static float Range(float min, float max) { return min + (float)s_Random.NextDouble() * (max - min); }
	}
}
