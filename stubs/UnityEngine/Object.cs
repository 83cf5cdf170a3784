// Stand-in for Unity's Object: fake null for destroyed objects, Instantiate, Destroy, DestroyImmediate.
using System;

namespace UnityEngine
{
	public class Object
	{
		private string	m_sName	=	string.Empty;
		internal bool	m_bDestroyed;

		public string name
		{
			// A destroyed object still gives its name here, while Unity throws a
			// MissingReferenceException when the name of a destroyed object is read.
			get { return GetName(); }
			set { SetName(value); }
		}

		internal virtual string GetName()
		{
			return m_sName;
		}

		internal virtual void SetName(string _name)
		{
			m_sName = _name;
		}

		internal static bool IsNull(Object _object)
		{
			return ReferenceEquals(_object, null) || _object.m_bDestroyed;
		}

		public static bool operator ==(Object _a, Object _b)
		{
			bool aNull = IsNull(_a);
			bool bNull = IsNull(_b);
			if (aNull || bNull)
				return aNull && bNull;
			return ReferenceEquals(_a, _b);
		}

		public static bool operator !=(Object _a, Object _b)
		{
			return !(_a == _b);
		}

		public static implicit operator bool(Object _object)
		{
			return !IsNull(_object);
		}

		public override bool Equals(object _other)
		{
			if (_other != null && !(_other is Object))
				return false;
			return this == (Object)_other;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public static Object Instantiate(Object _original)
		{
			return Scene.Instantiate(_original, null);
		}

		public static Object Instantiate(Object _original, Transform _parent)
		{
			return Scene.Instantiate(_original, _parent);
		}

		public static T Instantiate<T>(T _original) where T : Object
		{
			return (T)Scene.Instantiate(_original, null);
		}

		public static T Instantiate<T>(T _original, Transform _parent) where T : Object
		{
			return (T)Scene.Instantiate(_original, _parent);
		}

		public static void Destroy(Object _object)
		{
			Scene.Destroy(_object);
		}

		public static void DestroyImmediate(Object _object)
		{
			Scene.DestroyNow(_object);
		}

		// There are no scenes to unload, so every object already survives.
		public static void DontDestroyOnLoad(Object _target)
		{
		}
	}
}
