// Stand-in for Firebase's core: the dependency check always finds everything available; a main-thread
// continuation runs on the frame loop.
using System;
using System.Threading.Tasks;

namespace Firebase
{
	public enum DependencyStatus
	{
		Available
	}

	public sealed class FirebaseApp
	{
		public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
		{
			return Task.FromResult(DependencyStatus.Available);
		}
	}
}

namespace Firebase.Extensions
{
	public static class TaskExtension
	{
		// The game calls it on the loop, whose scheduler is then TaskScheduler.Current.
		public static Task ContinueWithOnMainThread<T>(this Task<T> _task, Action<Task<T>> _continuation)
		{
			return _task.ContinueWith(_continuation, TaskScheduler.Current);
		}
	}
}
