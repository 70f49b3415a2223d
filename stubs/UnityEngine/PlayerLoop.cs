// Stand-in for the Unity engine: the player loop. This entry exists only in the stand-in: the host (the start, a test) runs
// frames with it, where Unity's player would. Each frame: input, time, Start for new scripts, the fixed steps (FixedUpdate,
// physics, WaitForFixedUpdate), Update, coroutines, LateUpdate, WaitForEndOfFrame, then the destroys asked for in the frame.
// Time advances by a fixed frame time, so a run is repeatable.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();

		// The real time one frame stands for.
		public static float FrameTime = 1f / 60f;
		public static bool QuitRequested { get; private set; }

		internal static void register(MonoBehaviour behaviour) { s_behaviours.Add(behaviour); }
		internal static void request_quit() { QuitRequested = true; }

		// Runs one frame.
		public static void Step()
		{
			Input.begin_frame();
			Time.begin_frame(FrameTime);
			run_starts();
			while (Time.fixed_step_due())
			{
				Time.s_in_fixed_step = true;
				send_to_all("FixedUpdate");
				Physics2D.Simulate(Time.fixedDeltaTime);
				Coroutines.resume(Coroutines.Phase.FixedUpdate);
				Time.s_in_fixed_step = false;
				run_starts();
			}
			send_to_all("Update");
			Coroutines.resume(Coroutines.Phase.Update);
			send_to_all("LateUpdate");
			Coroutines.resume(Coroutines.Phase.EndOfFrame);
			Object.process_destroys();
			s_behaviours.RemoveAll(b => b.m_destroyed);
			if (QuitRequested) quit();
		}

		// Runs frames until the count is reached or the application quits; returns the frames run.
		public static int Run(int frames)
		{
			int run = 0;
			while (run < frames && !QuitRequested)
			{
				Step();
				run++;
			}
			return run;
		}

		// Runs frames until the condition holds (checked before each frame), at most max_frames; true when it holds.
		public static bool RunUntil(Func<bool> done, int max_frames)
		{
			for (int i = 0; i < max_frames && !QuitRequested; i++)
			{
				if (done()) return true;
				Step();
			}
			return done();
		}

		// Sends a message such as OnApplicationPause(true) to every active script, as the player does when the app is paused.
		public static void SendToAll(string message, object value)
		{
			foreach (MonoBehaviour behaviour in s_behaviours.ToList())
			{
				if (!behaviour.m_destroyed && behaviour.gameObject.activeInHierarchy) Messages.send(behaviour, message, value);
			}
		}

		// A new run for tests, as a new process: every object gone (no script hears of it), time, input, the random sequence and the
		// quit flag afresh.
		public static void Reset()
		{
			Coroutines.reset();
			Object.reset_all();
			s_behaviours.Clear();
			Resources.reset();
			Time.reset();
			Input.reset();
			Random.InitState(0);
			PlayerPrefs.reset();
			QuitRequested = false;
			s_quit_sent = false;
		}

		static void run_starts()
		{
			foreach (MonoBehaviour behaviour in s_behaviours.ToList())
			{
				if (!behaviour.m_start_pending || behaviour.m_destroyed || !behaviour.isActiveAndEnabled) continue;
				behaviour.m_start_pending = false;
				behaviour.m_started = true;
				Messages.send(behaviour, "Start", null);
			}
		}

		static void send_to_all(string message)
		{
			foreach (MonoBehaviour behaviour in s_behaviours.ToList())
			{
				if (behaviour.m_destroyed || !behaviour.m_started || !behaviour.isActiveAndEnabled) continue;
				Messages.send(behaviour, message, null);
			}
		}

		static bool s_quit_sent;

		static void quit()
		{
			if (s_quit_sent) return;
			s_quit_sent = true;
			SendToAll("OnApplicationQuit", null);
		}
	}
}
