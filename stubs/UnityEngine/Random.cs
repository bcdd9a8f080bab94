// Stand-in for UnityEngine.Random (Unity is not available here): a real, seedable generator.
namespace UnityEngine
{
	public class Random
	{
		static System.Random s_Random = new System.Random();

		public static void InitState(int seed) { s_Random = new System.Random(seed); }

		// max exclusive
		public static int Range(int min, int max) { return max <= min ? min : s_Random.Next(min, max); }

		// max inclusive
		public static float Range(float min, float max) { return min + (float)s_Random.NextDouble() * (max - min); }

		public static float value { get { return (float)s_Random.NextDouble(); } }

		public static Vector3 insideUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					if (v.sqrMagnitude <= 1f) return v;
				}
			}
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				while (true)
				{
					Vector2 v = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
					if (v.sqrMagnitude <= 1f) return v;
				}
			}
		}
	}
}
