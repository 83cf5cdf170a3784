// Stand-in for Unity's scene bookkeeping: live objects, Awake/Start/Update messages, activation, destruction.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Scene
	{
		private static readonly List<GameObject>	s_Objects		=	new List<GameObject>();
		private static readonly List<Component>		s_Components	=	new List<Component>();
		private static readonly List<Object>		s_PendingDestroy	=	new List<Object>();

		// Puts a freshly made object tree into the scene, then wakes what is active.
		internal static void AddTree(GameObject _root)
		{
			Register(_root);
			Refresh(_root);
		}

		private static void Register(GameObject _object)
		{
			_object.m_bInScene = true;
			s_Objects.Add(_object);
			s_Components.AddRange(_object.m_Components);
			foreach (Transform child in _object.m_Transform.m_Children)
				Register(child.m_GameObject);
		}

		internal static Component AddComponent(GameObject _object, Type _type, bool _wake)
		{
			foreach (RequireComponent require in _type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type required in new[] { require.m_Type0, require.m_Type1 })
				{
					if (required != null && _object.FindComponent(required) == null)
						AddComponent(_object, required, _wake);
				}
			}
			if (_type == typeof(Transform))
				return _object.m_Transform;

			Component component = (Component)Activator.CreateInstance(_type, true);
			component.m_GameObject = _object;
			_object.m_Components.Add(component);
			if (_object.m_bInScene)
			{
				s_Components.Add(component);
				if (_wake && _object.m_bLive)
					Awake(component);
				RefreshComponent(component);
			}
			return component;
		}

		private static void Awake(Component _component)
		{
			_component.m_bAwoken = true;
			if (_component is MonoBehaviour)
				Messages.Send(_component, "Awake");
		}

		// Applies a change of active state below _object: Awake on first activation, enable
		// hooks, and coroutines stop when their object goes inactive.
		internal static void Refresh(GameObject _object)
		{
			bool live = _object.m_bInScene && !_object.m_bDestroyed && _object.activeInHierarchy;
			if (live != _object.m_bLive)
			{
				_object.m_bLive = live;
				if (!live)
					Coroutines.Stop(_c => _c.m_Owner.m_GameObject == _object);
			}
			Component[] components = _object.m_Components.ToArray();
			foreach (Component component in components)
			{
				if (_object.m_bLive && !component.m_bAwoken && !component.m_bDestroyed)
					Awake(component);
			}
			foreach (Component component in components)
				RefreshComponent(component);
			foreach (Transform child in _object.m_Transform.m_Children.ToArray())
				Refresh(child.m_GameObject);
		}

		internal static void RefreshComponent(Component _component)
		{
			GameObject owner = _component.m_GameObject;
			bool live = owner != null && owner.m_bLive && _component.m_bAwoken && !_component.m_bDestroyed && _component.IsEnabled();
			if (live == _component.m_bLive)
				return;
			_component.m_bLive = live;
			try
			{
				_component.OnLiveChanged(live);
			}
			catch (Exception e)
			{
				Debug.LogEngineException(e);
			}
		}

		internal static GameObject FindWithTag(string _tag)
		{
			// Any string is accepted as a tag here, so an undefined tag just gives null, while
			// Unity throws for a tag not defined in its tag manager.
			foreach (GameObject candidate in s_Objects)
			{
				if (candidate.m_bLive && !candidate.m_bDestroyed && candidate.CompareTag(_tag))
					return candidate;
			}
			return null;
		}

		internal static Object Instantiate(Object _original, Transform _parent)
		{
			GameObject source = _original as GameObject;
			if (_original is Component)
				source = ((Component)_original).m_GameObject;
			if (source == null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			if (source.m_Spec == null)
				throw new NotSupportedException("The engine stand-in only clones prefab-built objects: " + source.name);

			// The clone is rebuilt from the prefab spec, so changes made to the source at run time
			// are not copied, unlike Unity's Instantiate, which copies the object's current state;
			// objects not built from a prefab throw instead.
			GameObject copy = Prefab.Build(source.m_Spec);
			copy.name = source.name + "(Clone)";
			if (_parent != null)
				copy.m_Transform.SetParentRaw(_parent);
			AddTree(copy);

			if (_original is Component)
				return copy.FindComponent(_original.GetType());
			return copy;
		}

		internal static void Destroy(Object _object)
		{
			if (!Object.IsNull(_object) && !s_PendingDestroy.Contains(_object))
				s_PendingDestroy.Add(_object);
		}

		internal static void DestroyNow(Object _object)
		{
			if (Object.IsNull(_object))
				return;
			if (_object is GameObject)
			{
				GameObject gameObject = (GameObject)_object;
				gameObject.m_Transform.SetParentRaw(null);
				DestroyTree(gameObject);
			}
			else if (_object is Transform)
			{
				Debug.LogError("Destroying the transform component is not allowed.");
			}
			else if (_object is Component)
			{
				Component component = (Component)_object;
				component.m_GameObject.m_Components.Remove(component);
				DestroyComponent(component);
			}
			else
			{
				_object.m_bDestroyed = true;
			}
		}

		private static void DestroyTree(GameObject _object)
		{
			foreach (Transform child in _object.m_Transform.m_Children.ToArray())
				DestroyTree(child.m_GameObject);
			_object.m_bDestroyed = true;
			_object.m_bLive = false;
			foreach (Component component in _object.m_Components)
				DestroyComponent(component);
		}

		private static void DestroyComponent(Component _component)
		{
			_component.m_bDestroyed = true;
			RefreshComponent(_component);
			if (_component is MonoBehaviour)
				Coroutines.Stop(_c => _c.m_Owner == _component);
		}

		internal static void DestroyAll()
		{
			s_PendingDestroy.Clear();
			foreach (GameObject gameObject in s_Objects.ToArray())
				DestroyNow(gameObject);
			s_Objects.Clear();
			s_Components.Clear();
		}

		// Start for what is new and live, then Update, then the engine components.
		internal static void StartAndUpdate()
		{
			foreach (Component component in s_Components.ToArray())
			{
				if (component is MonoBehaviour && component.m_bLive && !component.m_bStarted && !component.m_bDestroyed)
				{
					component.m_bStarted = true;
					object result = Messages.Send(component, "Start");
					if (result is System.Collections.IEnumerator)
						Coroutines.Start((MonoBehaviour)component, (System.Collections.IEnumerator)result, null);
				}
			}
			Component[] current = s_Components.ToArray();
			foreach (Component component in current)
			{
				if (component is MonoBehaviour && component.m_bLive && component.m_bStarted && !component.m_bDestroyed)
					Messages.Send(component, "Update");
			}
			foreach (Component component in current)
			{
				if (!(component is MonoBehaviour) && component.m_bLive && !component.m_bDestroyed)
				{
					try
					{
						component.EngineUpdate();
					}
					catch (Exception e)
					{
						Debug.LogEngineException(e);
					}
				}
			}
		}

		internal static void SendToAll(string _message, object _argument)
		{
			foreach (Component component in s_Components.ToArray())
			{
				if (component is MonoBehaviour && component.m_bLive && !component.m_bDestroyed)
					Messages.Send(component, _message, _argument);
			}
		}

		internal static void EndOfFrame()
		{
			Object[] pending = s_PendingDestroy.ToArray();
			s_PendingDestroy.Clear();
			foreach (Object target in pending)
				DestroyNow(target);
			s_Objects.RemoveAll(_o => _o.m_bDestroyed);
			s_Components.RemoveAll(_c => _c.m_bDestroyed);
		}
	}

	// Engine messages found by name on the script, private ones and inherited ones included.
	internal static class Messages
	{
		private static readonly Dictionary<string, MethodInfo> s_Cache = new Dictionary<string, MethodInfo>();

		internal static MethodInfo Find(Type _type, string _name, Type[] _parameters)
		{
			string key = _type.AssemblyQualifiedName + ":" + _name + ":" + _parameters.Length;
			lock (s_Cache)
			{
				if (s_Cache.TryGetValue(key, out MethodInfo cached))
					return cached;
				MethodInfo found = null;
				for (Type type = _type; type != null && found == null; type = type.BaseType)
					found = type.GetMethod(_name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, _parameters, null);
				s_Cache[key] = found;
				return found;
			}
		}

		internal static object Send(Component _target, string _name)
		{
			return Call(_target, Find(_target.GetType(), _name, Type.EmptyTypes), null);
		}

		internal static object Send(Component _target, string _name, object _argument)
		{
			return Call(_target, Find(_target.GetType(), _name, new[] { _argument.GetType() }), new[] { _argument });
		}

		// Like SendMessage: the method by name on every script of the object that has it.
		internal static void SendToObject(GameObject _object, string _name)
		{
			// Unlike Unity's SendMessage, whose default option requires a receiver and logs an
			// error without one, an object with no script that has the method is passed over
			// silently.
			foreach (Component component in _object.m_Components.ToArray())
			{
				if (component is MonoBehaviour && !component.m_bDestroyed)
					Send(component, _name);
			}
		}

		internal static object Call(object _target, MethodInfo _method, object[] _arguments)
		{
			if (_method == null)
				return null;
			try
			{
				return _method.Invoke(_target, _arguments);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogEngineException(e.InnerException ?? e);
				return null;
			}
		}
	}
}
