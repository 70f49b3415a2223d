// Stand-in for the Unity engine: coroutines on scripts and the yield instructions they wait on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_seconds;
		public WaitForSeconds(float seconds) { m_seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		/// <summary>
		/// An operation here is done from the moment it is made, unlike Unity, where isDone turns
		/// true only once the work ends.
		/// </summary>
		public bool isDone { get; internal set; } = true;
		/// <summary>
		/// Setting this to false holds nothing back here; in Unity a scene load then waits, isDone
		/// staying false, until it is set true again.
		/// </summary>
		public bool allowSceneActivation { get; set; } = true;
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour m_owner;
		internal readonly IEnumerator m_routine;
		internal bool m_done;
		internal object m_waiting_for;
		internal float m_resume_time;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_owner = owner;
			m_routine = routine;
		}
	}

	internal static class Coroutines
	{
		internal enum Phase { Update, FixedUpdate, EndOfFrame }

		static readonly List<Coroutine> s_running = new List<Coroutine>();

		internal static Coroutine start(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine coroutine = new Coroutine(owner, routine);
			s_running.Add(coroutine);
			advance(coroutine);
			return coroutine;
		}

		// Runs the routine to its next yield and notes what it waits for.
		static void advance(Coroutine coroutine)
		{
			bool more;
			try
			{
				more = coroutine.m_routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e, coroutine.m_owner);
				more = false;
			}
			if (coroutine.m_done) return;
			if (!more)
			{
				finish(coroutine);
				return;
			}
			object current = coroutine.m_routine.Current;
			IEnumerator nested = current as IEnumerator;
			if (nested != null) current = start(coroutine.m_owner, nested);
			WaitForSeconds wait = current as WaitForSeconds;
			if (wait != null) coroutine.m_resume_time = Time.time + wait.m_seconds;
			coroutine.m_waiting_for = current;
		}

		static void finish(Coroutine coroutine)
		{
			coroutine.m_done = true;
			s_running.Remove(coroutine);
		}

		static bool ready(Coroutine coroutine, Phase phase)
		{
			object waiting = coroutine.m_waiting_for;
			if (waiting is WaitForFixedUpdate) return phase == Phase.FixedUpdate;
			if (waiting is WaitForEndOfFrame) return phase == Phase.EndOfFrame;
			if (phase != Phase.Update) return false;
			if (waiting is WaitForSeconds) return Time.time >= coroutine.m_resume_time;
			Coroutine nested = waiting as Coroutine;
			if (nested != null) return nested.m_done;
			AsyncOperation operation = waiting as AsyncOperation;
			if (operation != null) return operation.isDone;
			WWW www = waiting as WWW;
			if (www != null) return www.isDone;
			return true;
		}

		// Resumes, once, each coroutine whose wait is over in this phase of the frame.
		internal static void resume(Phase phase)
		{
			foreach (Coroutine coroutine in s_running.ToList())
			{
				if (coroutine.m_done || !ready(coroutine, phase)) continue;
				advance(coroutine);
			}
		}

		internal static void stop_all(MonoBehaviour owner)
		{
			foreach (Coroutine c in s_running.Where(c => ReferenceEquals(c.m_owner, owner)).ToList()) finish(c);
		}

		internal static void reset() { s_running.Clear(); }
	}
}
