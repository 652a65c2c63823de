// Stand-in for UnityEngine.Coroutine (Unity 3.5/4.x API): the scheduler EngineHost runs each frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Coroutine : YieldInstruction
	{
		internal enum Wait { Frame, Seconds, FixedUpdate, EndOfFrame, Poll, Other }

		static readonly List<Coroutine> s_running = new List<Coroutine>();

		MonoBehaviour m_owner;
		IEnumerator m_routine;
		internal bool m_done;
		Wait m_wait;
		object m_yield;
		float m_resumeAt;
		int m_frame;
		List<Coroutine> m_waiters;

		Coroutine()
		{
		}

		internal static Coroutine Start(MonoBehaviour p_owner, IEnumerator p_routine)
		{
			if (p_routine == null) return null;
			if (!p_owner || !p_owner.gameObject.activeInHierarchy)
			{
				Debug.LogWarning("Coroutine couldn't be started because the the game object '" + (p_owner ? p_owner.name : "null") + "' is inactive!");
				return null;
			}
			Coroutine l_c = new Coroutine { m_owner = p_owner, m_routine = p_routine };
			p_owner.m_coroutines.Add(l_c);
			s_running.Add(l_c);
			l_c.Resume();
			return l_c;
		}

		internal void Stop()
		{
			m_done = true;
		}

		void Resume()
		{
			if (m_done) return;
			bool l_more;
			try
			{
				l_more = m_routine.MoveNext();
			}
			catch (Exception l_e)
			{
				EngineHost.ReportException(l_e);
				l_more = false;
			}
			if (m_done) return;
			if (!l_more)
			{
				m_done = true;
				m_owner.m_coroutines.Remove(this);
				if (m_waiters != null)
				{
					foreach (Coroutine l_w in m_waiters) l_w.Resume();
				}
				return;
			}
			m_yield = m_routine.Current;
			m_frame = Time.frameCount;
			m_wait = Wait.Frame;
			if (m_yield is WaitForSeconds l_s)
			{
				m_wait = Wait.Seconds;
				m_resumeAt = Time.time + l_s.m_seconds;
			}
			else if (m_yield is WaitForFixedUpdate) m_wait = Wait.FixedUpdate;
			else if (m_yield is WaitForEndOfFrame) m_wait = Wait.EndOfFrame;
			else if (m_yield is AsyncOperation || m_yield is WWW) m_wait = Wait.Poll;
			else if (m_yield is IEnumerator l_e) m_yield = Start(m_owner, l_e);
			if (m_yield is Coroutine l_c && !l_c.m_done)
			{
				// Here any number of coroutines may wait on the same coroutine, and each one
				// resumes when it ends; Unity allows only one waiter and logs an error when a
				// second coroutine yields the same Coroutine.
				m_wait = Wait.Other;
				(l_c.m_waiters ??= new List<Coroutine>()).Add(this);
			}
		}

		// resumes every coroutine waiting for p_phase (Frame covers seconds and polls, after Update)
		internal static void Run(Wait p_phase)
		{
			foreach (Coroutine l_c in s_running.ToArray())
			{
				if (l_c.m_done || !Due(l_c, p_phase)) continue;
				l_c.Resume();
			}
			s_running.RemoveAll(c => c.m_done);
		}

		static bool Due(Coroutine p_c, Wait p_phase)
		{
			switch (p_c.m_wait)
			{
				case Wait.Frame: return p_phase == Wait.Frame && Time.frameCount > p_c.m_frame;
				case Wait.Seconds: return p_phase == Wait.Frame && Time.frameCount > p_c.m_frame && Time.time >= p_c.m_resumeAt;
				case Wait.Poll: return p_phase == Wait.Frame && Time.frameCount > p_c.m_frame && IsDone(p_c.m_yield);
				case Wait.FixedUpdate: return p_phase == Wait.FixedUpdate;
				case Wait.EndOfFrame: return p_phase == Wait.EndOfFrame;
			}
			return false;
		}

		static bool IsDone(object p_yield)
		{
			AsyncOperation l_op = p_yield as AsyncOperation;
			return l_op != null ? l_op.isDone : ((WWW)p_yield).isDone;
		}

		internal static void Clear()
		{
			foreach (Coroutine l_c in s_running) l_c.m_done = true;
			s_running.Clear();
		}
	}
}
