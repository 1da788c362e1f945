// Stand-in for UnityEngine.Random (Unity engine): random numbers from one seeded generator, so runs repeat.
using System;

namespace UnityEngine
{
	public static class Random
	{
		/// <summary>
		/// Fixed seed, unlike Unity, which seeds randomly at startup.
		/// </summary>
		static System.Random generator = new System.Random(12345);

		// A float in [min, max] (both ends included).
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		// An int in [min, max) (max excluded); min when the two are equal.
		public static int Range(int min, int max)
		{
			if (min == max) return min;
			if (min < max) return min + generator.Next(max - min);
			return min - generator.Next(min - max);
		}

		public static float value
		{
			get { return (float)(generator.Next(0, 16777217) / 16777216.0); }
		}

		// A point on the surface of the unit sphere, evenly spread.
		public static Vector3 onUnitSphere
		{
			get
			{
				float z = Range(-1f, 1f);
				float phi = Range(0f, 2f * Mathf.PI);
				float r = Mathf.Sqrt(1f - z * z);
				return new Vector3(r * Mathf.Cos(phi), r * Mathf.Sin(phi), z);
			}
		}
	}
}
