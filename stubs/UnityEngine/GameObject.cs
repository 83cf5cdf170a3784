// Stand-in for Unity's GameObject: name, tag, layer, active state, components and FindWithTag.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component>	m_Components	=	new List<Component>();
		internal readonly Transform			m_Transform;
		internal bool						m_bActiveSelf	=	true;
		internal bool						m_bLive;		// active in hierarchy, as last applied
		internal bool						m_bInScene;		// false for prefab templates and while building
		internal PrefabNode					m_Spec;			// how to build a copy (prefab-built objects only)
		private string						m_sTag			=	"Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string _name) : this(_name, true)
		{
		}

		internal GameObject(string _name, bool _inScene)
		{
			name = _name;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			if (_inScene)
				Scene.AddTree(this);
		}

		public Transform transform
		{
			get { return m_Transform; }
		}

		public string tag
		{
			get { return m_sTag; }
			// Any string is stored here, while Unity throws a UnityException when the tag is not
			// defined in the tag list.
			set { m_sTag = value; }
		}

		/// <summary>
		/// Any int is kept here, while Unity accepts only layers 0 to 31 and logs an error for
		/// others.
		/// </summary>
		public int layer { get; set; }

		public bool activeSelf
		{
			get { return m_bActiveSelf; }
		}

		public bool activeInHierarchy
		{
			get { return m_bActiveSelf && (m_Transform.m_Parent == null || m_Transform.m_Parent.m_GameObject.activeInHierarchy); }
		}

		public void SetActive(bool _value)
		{
			if (m_bActiveSelf == _value)
				return;
			m_bActiveSelf = _value;
			Scene.Refresh(this);
		}

		public bool CompareTag(string _tag)
		{
			return m_sTag == _tag;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)Scene.AddComponent(this, typeof(T), true);
		}

		public T GetComponent<T>()
		{
			foreach (Component component in m_Components)
			{
				if (component is T found)
					return found;
			}
			return default(T);
		}

		internal Component FindComponent(Type _type)
		{
			foreach (Component component in m_Components)
			{
				if (_type.IsInstanceOfType(component))
					return component;
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>(bool _includeInactive)
		{
			List<T> list = new List<T>();
			CollectInChildren(this, _includeInactive, list);
			return list.ToArray();
		}

		private static void CollectInChildren<T>(GameObject _object, bool _includeInactive, List<T> _list)
		{
			if (!_includeInactive && !_object.activeInHierarchy)
				return;
			foreach (Component component in _object.m_Components)
			{
				if (component is T found)
					_list.Add(found);
			}
			foreach (Transform child in _object.m_Transform.m_Children)
				CollectInChildren(child.m_GameObject, _includeInactive, _list);
		}

		public static GameObject FindWithTag(string _tag)
		{
			return Scene.FindWithTag(_tag);
		}
	}
}
