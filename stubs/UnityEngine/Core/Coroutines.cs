// Stand-in for Unity's coroutines: YieldInstruction, Coroutine, WaitForSeconds, WaitForEndOfFrame,
// AsyncOperation, and the scheduler EngineHost.Step drives. A yield of null or anything else unknown
// (e.g. 0) resumes next frame after Update; WaitForSeconds on game time; WaitForEndOfFrame after OnGUI;
// a Coroutine or nested IEnumerator resumes its caller as soon as it ends; an AsyncOperation the frame
// after it is done.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Runs coroutines by stepping each routine to its next yield and recording what it waits on;
	/// the per-frame passes resume those that are due and stop any whose owner is destroyed or
	/// inactive; a coroutine that is stopped wakes its waiters next frame, while one that ends
	/// resumes them at once.
	/// </summary>
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		/// <summary>
		/// Only isDone is modelled here; Unity's AsyncOperation also has progress,
		/// allowSceneActivation and a completed event, none of which exist in this stub.
		/// </summary>
		public bool isDone { get; internal set; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal enum Wait { NextFrame, Seconds, EndOfFrame, Other }
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal string m_Method;
		internal bool m_Done;
		internal Wait m_Wait;
		internal int m_Frame;
		internal float m_Time;
		internal object m_On;
		internal Coroutine() { }
	}

	static class CoroutineRunner
	{
		static readonly List<Coroutine> s_All = new List<Coroutine>();
		static bool s_InEndOfFrame;

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string method)
		{
			var co = new Coroutine { m_Owner = owner, m_Routine = routine, m_Method = method };
			(owner.m_Coroutines ?? (owner.m_Coroutines = new List<Coroutine>())).Add(co);
			s_All.Add(co);
			Advance(co);
			return co;
		}

		internal static void Stop(Coroutine co)
		{
			if (co.m_Done) return;
			End(co);
			foreach (Coroutine w in s_All.ToArray())
				if (w.m_Wait == Coroutine.Wait.Other && w.m_On == co) { w.m_Wait = Coroutine.Wait.NextFrame; w.m_Frame = Time.frameCount + 1; }
		}

		static void End(Coroutine co)
		{
			co.m_Done = true;
			s_All.Remove(co);
			co.m_Owner.m_Coroutines.Remove(co);
		}

		static void Advance(Coroutine co)
		{
			bool more;
			try { more = co.m_Routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e, co.m_Owner); more = false; }
			if (co.m_Done) return;
			if (!more)
			{
				End(co);
				foreach (Coroutine w in s_All.ToArray())
					if (!w.m_Done && w.m_Wait == Coroutine.Wait.Other && w.m_On == co) Advance(w);
				return;
			}
			object y = co.m_Routine.Current;
			co.m_Wait = Coroutine.Wait.NextFrame;
			co.m_Frame = Time.frameCount + 1;
			co.m_On = null;
			if (y is WaitForSeconds) { co.m_Wait = Coroutine.Wait.Seconds; co.m_Time = Time.time + ((WaitForSeconds)y).m_Seconds; }
			else if (y is WaitForEndOfFrame) { co.m_Wait = Coroutine.Wait.EndOfFrame; co.m_Frame = Time.frameCount + (s_InEndOfFrame ? 1 : 0); }
			else if (y is IEnumerator || y is Coroutine)
			{
				Coroutine child = y as Coroutine ?? co.m_Owner.StartCoroutine((IEnumerator)y);
				if (child != null && !child.m_Done) { co.m_Wait = Coroutine.Wait.Other; co.m_On = child; }
			}
			else if (y is AsyncOperation) { co.m_Wait = Coroutine.Wait.Other; co.m_On = y; }
		}

		static bool Alive(Coroutine co)
		{
			GameObject g = co.m_Owner.m_GameObject;
			if (!co.m_Owner.m_Destroyed && g != null && g.IsLive && g.activeInHierarchy) return true;
			Stop(co);
			return false;
		}

		// After Update: null/0, WaitForSeconds and finished AsyncOperations.
		internal static void RunFrame()
		{
			foreach (Coroutine co in s_All.ToArray())
			{
				if (co.m_Done || !Alive(co)) continue;
				bool due = co.m_Wait == Coroutine.Wait.NextFrame ? co.m_Frame <= Time.frameCount
					: co.m_Wait == Coroutine.Wait.Seconds ? co.m_Time <= Time.time && co.m_Frame <= Time.frameCount
					: co.m_Wait == Coroutine.Wait.Other && co.m_On is AsyncOperation && ((AsyncOperation)co.m_On).isDone;
				if (due) Advance(co);
			}
		}

		internal static void RunEndOfFrame()
		{
			s_InEndOfFrame = true;
			foreach (Coroutine co in s_All.ToArray())
				if (!co.m_Done && co.m_Wait == Coroutine.Wait.EndOfFrame && co.m_Frame <= Time.frameCount && Alive(co)) Advance(co);
			s_InEndOfFrame = false;
		}
	}
}
