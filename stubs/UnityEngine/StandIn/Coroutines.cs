// Stand-in for Unity's coroutine scheduler (Unity engine): runs each coroutine to its first yield at once, then resumes it when what it yielded is over.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
	internal static class Coroutines
	{
		static readonly List<Coroutine> s_Running = new List<Coroutine>();

		/// <summary>
		/// Starts even when the owner's GameObject is inactive, whereas Unity refuses to start a
		/// coroutine there and logs an error.
		/// </summary>
		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine();
			co.m_Owner = owner;
			co.m_Routine = routine;
			co.m_Stack.Push(routine);
			s_Running.Add(co);
			Advance(co);
			return co;
		}

		// Runs the coroutine until it yields something to wait for, or ends.
		static void Advance(Coroutine co)
		{
			while (!co.m_Done)
			{
				IEnumerator top = co.m_Stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					co.m_Done = true;
					return;
				}
				if (co.m_Done)
					return;
				if (!more)
				{
					co.m_Stack.Pop();
					if (co.m_Stack.Count == 0)
						co.m_Done = true;
					continue;
				}
				object yielded = top.Current;
				IEnumerator nested = yielded as IEnumerator;
				if (nested != null)
				{
					co.m_Stack.Push(nested);
					continue;
				}
				co.m_Waiting = yielded;
				co.m_WaitFrame = Engine.s_InEndOfFrame || !(yielded is WaitForEndOfFrame) ? Time.frameCount + 1 : Time.frameCount;
				WaitForSeconds seconds = yielded as WaitForSeconds;
				if (seconds != null)
					co.m_ResumeTime = Engine.s_Time + seconds.m_Seconds;
				return;
			}
		}

		static bool Ready(Coroutine co, bool endOfFrame)
		{
			if (Time.frameCount < co.m_WaitFrame)
				return false;
			object waiting = co.m_Waiting;
			if (waiting is WaitForEndOfFrame)
				return endOfFrame;
			if (endOfFrame)
				return false;
			if (waiting is WaitForSeconds)
				return Engine.s_Time >= co.m_ResumeTime;
			if (waiting is Coroutine)
				return ((Coroutine)waiting).m_Done;
			if (waiting is AsyncOperation)
				return ((AsyncOperation)waiting).isDone;
			if (waiting is WWW)
				return ((WWW)waiting).isDone;
			// Anything else, null and WaitForFixedUpdate included, resumes in the next normal pass
			// after Update; Unity resumes WaitForFixedUpdate after FixedUpdate instead.
			return true;
		}

		// One pass: the normal pass after Update, or the end-of-frame pass after LateUpdate.
		internal static void Run(bool endOfFrame)
		{
			foreach (Coroutine co in s_Running.ToArray())
			{
				if (co.m_Done)
					continue;
				if (co.m_Owner.m_Destroyed || !co.m_Owner.gameObject.activeInHierarchy)
				{
					co.m_Done = true;
					continue;
				}
				if (Ready(co, endOfFrame))
					Advance(co);
			}
			s_Running.RemoveAll(c => c.m_Done);
		}

		internal static void Stop(MonoBehaviour owner, IEnumerator routine)
		{
			foreach (Coroutine co in s_Running)
			{
				if (ReferenceEquals(co.m_Owner, owner) && co.m_Routine == routine)
					co.m_Done = true;
			}
		}

		internal static void Stop(MonoBehaviour owner, Coroutine routine)
		{
			if (routine != null && ReferenceEquals(routine.m_Owner, owner))
				routine.m_Done = true;
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine co in s_Running)
			{
				if (ReferenceEquals(co.m_Owner, owner))
					co.m_Done = true;
			}
		}

		internal static void Clear()
		{
			foreach (Coroutine co in s_Running)
				co.m_Done = true;
			s_Running.Clear();
		}
	}
}
