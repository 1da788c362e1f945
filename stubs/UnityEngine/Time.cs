// Stand-in for UnityEngine.Time (Unity engine): frame time from StandIn.Engine's fixed-step loop; timeScale scales game time.
using UnityEngine.StandIn;

namespace UnityEngine
{
	public static class Time
	{
		static float s_TimeScale = 1f;

		public static float time
		{
			get { return (float)Engine.s_Time; }
		}

		public static float deltaTime
		{
			get { return Engine.s_DeltaTime; }
		}

		public static float unscaledDeltaTime
		{
			get { return Engine.s_UnscaledDeltaTime; }
		}

		// Frames run at a fixed step, so real time is counted in frames too (runs repeat exactly).
		public static float realtimeSinceStartup
		{
			get { return (float)Engine.s_UnscaledTime; }
		}

		public static float timeSinceLevelLoad
		{
			get { return (float)(Engine.s_Time - Engine.LevelLoadTime); }
		}

		public static int frameCount
		{
			get { return Engine.s_FrameCount; }
		}

		public static float timeScale
		{
			get { return s_TimeScale; }
			set { s_TimeScale = value < 0f ? 0f : value; }
		}
	}
}
