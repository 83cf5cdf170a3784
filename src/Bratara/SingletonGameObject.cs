/*
 * Lazily creates a single component of type T on a new GameObject named after the type, and keeps
 * it across scene loads in play mode.
 */
namespace Bratara
{
	using UnityEngine;


	public abstract class SingletonGameObject<T> : H5Object where T : Component
	{
		private static T m_Instance;
		protected SingletonGameObject() {}

		public static T Instance
		{
			get
			{
				// Unity's null comparison also treats a destroyed instance as null, so the next
				// access builds a new object.
				if (SingletonGameObject<T>.m_Instance == null)
				{
					GameObject _singletonObject = new GameObject(typeof(T).ToString());
					SingletonGameObject<T>.m_Instance = _singletonObject.AddComponent<T>();
					
					if (Application.isPlaying)
						DontDestroyOnLoad(_singletonObject);
				}
				
				return SingletonGameObject<T>.m_Instance;
			}
		}
	}
}
