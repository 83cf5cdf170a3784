// Stand-in for Unity's Component, Behaviour, MonoBehaviour (coroutines) and ScriptableObject.
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject	m_GameObject;
		internal bool		m_bAwoken;
		internal bool		m_bStarted;
		internal bool		m_bLive;		// enabled and active in hierarchy, as last applied

		public GameObject gameObject
		{
			get { return m_GameObject; }
		}

		public Transform transform
		{
			get { return m_GameObject.m_Transform; }
		}

		public string tag
		{
			get { return m_GameObject.tag; }
			set { m_GameObject.tag = value; }
		}

		internal override string GetName()
		{
			return m_GameObject != null ? m_GameObject.name : base.GetName();
		}

		internal override void SetName(string _name)
		{
			if (m_GameObject != null)
				m_GameObject.name = _name;
			else
				base.SetName(_name);
		}

		public bool CompareTag(string _tag)
		{
			return m_GameObject.CompareTag(_tag);
		}

		public T GetComponent<T>()
		{
			return m_GameObject.GetComponent<T>();
		}

		public T[] GetComponentsInChildren<T>(bool _includeInactive)
		{
			return m_GameObject.GetComponentsInChildren<T>(_includeInactive);
		}

		internal virtual bool IsEnabled()
		{
			return true;
		}

		// Engine side of OnEnable/OnDisable for the engine's own components.
		internal virtual void OnLiveChanged(bool _live)
		{
		}

		// Per-frame work of the engine's own components, after the scripts' Update.
		internal virtual void EngineUpdate()
		{
		}
	}

	public class Behaviour : Component
	{
		private bool m_bEnabled = true;

		public bool enabled
		{
			get { return m_bEnabled; }
			set
			{
				if (m_bEnabled == value)
					return;
				m_bEnabled = value;
				Scene.RefreshComponent(this);
			}
		}

		internal override bool IsEnabled()
		{
			return m_bEnabled;
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator _routine)
		{
			return Coroutines.Start(this, _routine, null);
		}

		public Coroutine StartCoroutine(string _methodName)
		{
			MethodInfo method = Messages.Find(GetType(), _methodName, Type.EmptyTypes);
			if (method == null || !typeof(IEnumerator).IsAssignableFrom(method.ReturnType))
			{
				Debug.LogError("Coroutine '" + _methodName + "' couldn't be started!");
				return null;
			}
			return Coroutines.Start(this, (IEnumerator)method.Invoke(this, null), _methodName);
		}

		public void StopCoroutine(string _methodName)
		{
			Coroutines.Stop(_c => _c.m_Owner == this && _c.m_sName == _methodName);
		}

		public void StopCoroutine(IEnumerator _routine)
		{
			Coroutines.Stop(_c => _c.m_Owner == this && _c.m_Routine == _routine);
		}

		public void StopCoroutine(Coroutine _routine)
		{
			Coroutines.Stop(_c => _c == _routine);
		}

		public void StopAllCoroutines()
		{
			Coroutines.Stop(_c => _c.m_Owner == this);
		}
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			// Only constructs; Unity also calls the instance's Awake and OnEnable.
			return (T)Activator.CreateInstance(typeof(T), true);
		}
	}
}
