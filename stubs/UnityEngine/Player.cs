// Stand-in for the Unity player loop: the host API that drives frames, input and the loop's task scheduler.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public static class Player
	{
		private static readonly LoopScheduler		s_Scheduler		=	new LoopScheduler();
		private static readonly List<IWebPoll>		s_Web			=	new List<IWebPoll>();
		private static readonly HashSet<KeyCode>	s_PendingKeys	=	new HashSet<KeyCode>();
		private static bool							s_bPointerHeld;
		private static GameObject					s_PointerTarget;
		private static Vector3						s_vPointer;
		internal static int							s_nFrame;
		[ThreadStatic] internal static bool			t_bOnLoop;

		public static void Reset()
		{
			RunOnLoop(() =>
			{
				Scene.DestroyAll();
				Coroutines.Clear();
			});
			s_Scheduler.Clear();
			lock (s_Web)
				s_Web.Clear();
			s_PendingKeys.Clear();
			s_bPointerHeld = false;
			s_PointerTarget = null;
			s_vPointer = Vector3.zero;
			Input.Clear();
			Time.s_dTime = 0;
			s_nFrame = 0;
			Resources.Clear();
			PlayerPrefs.Reload();
		}

		// One frame: finished web requests and queued task continuations first, then Start,
		// Update, engine components, coroutines and the end-of-frame Destroy.
		public static void Frame()
		{
			s_nFrame++;
			Time.s_dTime += Time.kDeltaTime;
			Input.BeginFrame(s_PendingKeys, s_bPointerHeld, s_PointerTarget, s_vPointer);
			s_PendingKeys.Clear();
			try
			{
				RunOnLoop(() =>
				{
					IWebPoll[] requests;
					lock (s_Web)
						requests = s_Web.ToArray();
					foreach (IWebPoll request in requests)
					{
						if (request.Poll())
						{
							lock (s_Web)
								s_Web.Remove(request);
						}
					}
				});
				bool wasOnLoop = t_bOnLoop;
				t_bOnLoop = true;
				try
				{
					s_Scheduler.RunPending();
				}
				finally
				{
					t_bOnLoop = wasOnLoop;
				}
				RunOnLoop(() =>
				{
					Scene.StartAndUpdate();
					Coroutines.Tick();
					Scene.EndOfFrame();
				});
			}
			finally
			{
				Input.EndFrame();
			}
		}

		public static void Run(float _seconds)
		{
			int frames = (int)Math.Ceiling(_seconds / Time.kDeltaTime - 1e-4);
			for (int i = 0; i < frames; i++)
				Frame();
		}

		public static bool RunUntil(Func<bool> _condition, float _realSeconds = 10f)
		{
			Stopwatch watch = Stopwatch.StartNew();
			while (true)
			{
				if (_condition())
					return true;
				if (watch.Elapsed.TotalSeconds >= _realSeconds)
					return false;
				Frame();
				Thread.Sleep(5);
			}
		}

		public static void Invoke(Action _action)
		{
			RunOnLoop(_action);
		}

		public static void PressKey(KeyCode _key)
		{
			s_PendingKeys.Add(_key);
		}

		// One finger down on _target (null: on nothing) at the middle of the screen, from the next
		// frame on until Release.
		public static void Press(GameObject _target)
		{
			s_bPointerHeld = true;
			s_PointerTarget = _target;
			s_vPointer = new Vector3(Screen.width / 2, Screen.height / 2, 0f);
		}

		// The held finger moved _dx pixels to the right (left when negative), seen the next frame.
		public static void Move(float _dx)
		{
			s_vPointer.x += _dx;
		}

		// The finger lifted, seen the next frame.
		public static void Release()
		{
			s_bPointerHeld = false;
		}

		// The device turned: Input.deviceOrientation from now on.
		public static void Orient(DeviceOrientation _orientation)
		{
			Input.s_Orientation = _orientation;
		}

		// OnApplicationFocus(_focus) on every live script, as when the app gains or loses focus.
		public static void Focus(bool _focus)
		{
			RunOnLoop(() => Scene.SendToAll("OnApplicationFocus", _focus));
		}

		// The URL a request really goes to (the GAME_SERVER rule), for stand-ins with their own HTTP.
		public static string ResolveUrl(string _url)
		{
			return Web.Resolve(_url);
		}

		internal static void Track(IWebPoll _request)
		{
			lock (s_Web)
				s_Web.Add(_request);
		}

		// Runs _action as a task of the loop scheduler, so continuations made inside come back to it.
		private static void RunOnLoop(Action _action)
		{
			bool wasOnLoop = t_bOnLoop;
			t_bOnLoop = true;
			try
			{
				Task task = new Task(_action);
				task.RunSynchronously(s_Scheduler);
				if (task.IsFaulted)
					ExceptionDispatchInfo.Capture(task.Exception.InnerException).Throw();
			}
			finally
			{
				t_bOnLoop = wasOnLoop;
			}
		}
	}

	// A single-thread scheduler: whatever is queued runs at the start of the next frame, on the
	// thread that drives the frames.
	internal sealed class LoopScheduler : TaskScheduler
	{
		private readonly ConcurrentQueue<Task> m_Queue = new ConcurrentQueue<Task>();

		public override int MaximumConcurrencyLevel
		{
			get { return 1; }
		}

		protected override void QueueTask(Task _task)
		{
			m_Queue.Enqueue(_task);
		}

		protected override bool TryExecuteTaskInline(Task _task, bool _taskWasPreviouslyQueued)
		{
			return Player.t_bOnLoop && TryExecuteTask(_task);
		}

		protected override IEnumerable<Task> GetScheduledTasks()
		{
			return m_Queue.ToArray();
		}

		internal void RunPending()
		{
			int count = m_Queue.Count;
			while (count-- > 0 && m_Queue.TryDequeue(out Task task))
				TryExecuteTask(task);
		}

		internal void Clear()
		{
			while (m_Queue.TryDequeue(out Task _))
			{
			}
		}
	}
}
