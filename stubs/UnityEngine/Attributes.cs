// Stand-in for Unity's script attributes (SerializeField, RequireComponent and the editor-only ones).
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.All)]
	public sealed class SerializeField : Attribute
	{
	}

	// AddComponent adds the required components first.
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		internal readonly Type m_Type0;
		internal readonly Type m_Type1;

		public RequireComponent(Type _requiredComponent)
		{
			m_Type0 = _requiredComponent;
		}

		public RequireComponent(Type _requiredComponent, Type _requiredComponent2)
		{
			m_Type0 = _requiredComponent;
			m_Type1 = _requiredComponent2;
		}
	}

	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public sealed class DisallowMultipleComponent : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		/// <summary>
		/// Ignores the menu name, which Unity shows in the editor's Add Component menu.
		/// </summary>
		public AddComponentMenu(string _menuName)
		{
		}
	}
}
