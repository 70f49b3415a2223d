// Stand-in for the Unity engine: Time, advanced by the player loop by a fixed frame time (scaled by timeScale), with fixed
// steps of fixedDeltaTime; inside a fixed step time and deltaTime are the fixed step's, as in Unity.
namespace UnityEngine
{
	public static class Time
	{
		static float s_time;
		static float s_delta_time;
		static float s_fixed_time;
		static float s_realtime;
		internal static bool s_in_fixed_step;

		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static int frameCount { get; private set; }
		public static float time { get { return s_in_fixed_step ? s_fixed_time : s_time; } }
		public static float deltaTime { get { return s_in_fixed_step ? fixedDeltaTime : s_delta_time; } }
		public static float realtimeSinceStartup { get { return s_realtime; } }

		internal static void begin_frame(float frame_time)
		{
			frameCount++;
			s_realtime += frame_time;
			s_delta_time = frame_time * timeScale;
			s_time += s_delta_time;
		}

		// True, and the fixed clock moved on one step, while a fixed step is due before this frame's time.
		internal static bool fixed_step_due()
		{
			if (fixedDeltaTime <= 0f || s_fixed_time + fixedDeltaTime > s_time + 1e-6f) return false;
			s_fixed_time += fixedDeltaTime;
			return true;
		}

		internal static void reset()
		{
			s_time = s_delta_time = s_fixed_time = s_realtime = 0f;
			s_in_fixed_step = false;
			frameCount = 0;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
		}
	}
}
