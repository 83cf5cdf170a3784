// Stand-in for Unity's coroutines and yield instructions (null, WaitForSeconds, AsyncOperation, custom, nested).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	// Immutable, so one instance may be yielded again and again.
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_fSeconds;

		public WaitForSeconds(float _seconds)
		{
			m_fSeconds = _seconds;
		}
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return keepWaiting;
		}

		public void Reset()
		{
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool	m_bDone;
		internal float	m_fProgress;

		public bool isDone
		{
			get { return m_bDone; }
		}

		public float progress
		{
			get { return m_fProgress; }
		}
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour	m_Owner;
		internal IEnumerator	m_Routine;
		internal string			m_sName;
		internal object			m_Wait;
		internal double			m_dResumeTime;
		internal int			m_nFrame;
		internal bool			m_bDone;

		internal Coroutine()
		{
		}
	}

	internal static class Coroutines
	{
		private static readonly List<Coroutine> s_List = new List<Coroutine>();

		// Runs the routine at once up to its first yield, as Unity does.
		internal static Coroutine Start(MonoBehaviour _owner, IEnumerator _routine, string _name)
		{
			if (_routine == null)
				throw new NullReferenceException("routine is null");
			if (!_owner.m_GameObject.m_bLive)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + _owner.name + "' is inactive!");
				return null;
			}
			Coroutine coroutine = new Coroutine();
			coroutine.m_Owner = _owner;
			coroutine.m_Routine = _routine;
			coroutine.m_sName = _name;
			s_List.Add(coroutine);
			Step(coroutine);
			return coroutine;
		}

		private static void Step(Coroutine _coroutine)
		{
			_coroutine.m_nFrame = Player.s_nFrame;
			bool more;
			try
			{
				more = _coroutine.m_Routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogEngineException(e);
				more = false;
			}
			if (!more || _coroutine.m_bDone)
			{
				_coroutine.m_bDone = true;
				return;
			}
			object wait = _coroutine.m_Routine.Current;
			if (wait is WaitForSeconds)
				_coroutine.m_dResumeTime = Time.s_dTime + ((WaitForSeconds)wait).m_fSeconds;
			else if (wait is IEnumerator && !(wait is CustomYieldInstruction))
				wait = Start(_coroutine.m_Owner, (IEnumerator)wait, null);
			_coroutine.m_Wait = wait;
		}

		private static bool Ready(Coroutine _coroutine)
		{
			object wait = _coroutine.m_Wait;
			if (wait is WaitForSeconds)
				return Time.s_dTime >= _coroutine.m_dResumeTime - 1e-6;
			if (wait is AsyncOperation)
				return ((AsyncOperation)wait).isDone;
			if (wait is Coroutine)
				return ((Coroutine)wait).m_bDone;
			if (wait is CustomYieldInstruction)
				return !((CustomYieldInstruction)wait).keepWaiting;
			return true;
		}

		// Resumes every coroutine that yielded in an earlier frame and whose wait is over.
		internal static void Tick()
		{
			foreach (Coroutine coroutine in s_List.ToArray())
			{
				if (!coroutine.m_bDone && coroutine.m_nFrame != Player.s_nFrame && Ready(coroutine))
					Step(coroutine);
			}
			s_List.RemoveAll(_c => _c.m_bDone);
		}

		internal static void Stop(Predicate<Coroutine> _match)
		{
			foreach (Coroutine coroutine in s_List)
			{
				if (_match(coroutine))
					coroutine.m_bDone = true;
			}
		}

		internal static void Clear()
		{
			s_List.Clear();
		}
	}
}
