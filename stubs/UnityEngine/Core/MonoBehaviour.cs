// Stand-in for UnityEngine.MonoBehaviour and its yield instructions (Unity 3.5/4.x API).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool m_started;
		internal readonly List<Coroutine> m_coroutines = new List<Coroutine>();

		public bool useGUILayout { get; set; } = true;

		public Coroutine StartCoroutine(IEnumerator p_routine)
		{
			return Coroutine.Start(this, p_routine);
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine l_c in m_coroutines.ToArray()) l_c.Stop();
			m_coroutines.Clear();
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_seconds;

		public WaitForSeconds(float p_seconds)
		{
			m_seconds = p_seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool m_isDone;
		internal float m_progress;

		public bool isDone { get { return m_isDone; } }
		public float progress { get { return m_isDone ? 1f : m_progress; } }
	}
}
