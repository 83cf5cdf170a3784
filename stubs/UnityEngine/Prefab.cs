// Stand-in for Unity's prefab assets: builds GameObjects from the plain prefab form (JSON) of the brief.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.Events;

namespace UnityEngine
{
	// How to build one object: its name, the component it carries (GameObject: none) and its spec.
	internal sealed class PrefabNode
	{
		internal readonly string		m_sName;
		internal readonly Type			m_Type;
		internal readonly JsonElement	m_Spec;
		internal readonly int			m_nDepth;
		internal readonly Type[]		m_Ancestors;

		internal PrefabNode(string _name, Type _type, JsonElement _spec, int _depth, Type[] _ancestors)
		{
			m_sName = _name;
			m_Type = _type;
			m_Spec = _spec;
			m_nDepth = _depth;
			m_Ancestors = _ancestors;
		}
	}

	internal static class Prefab
	{
		/// <summary>
		/// Limits how deep Reference goes when it builds children for unset object fields,
		/// something Unity never does.
		/// </summary>
		private const int kMAX_DEPTH = 4;

		// The object at a path from the root: the target of an event's method, or of a field.
		private sealed class EventTarget
		{
			internal UnityEventBase	m_Event;
			internal string			m_sPath;
			internal string			m_sMethod;
			internal Component		m_Owner;
			internal FieldInfo		m_Field;
		}

		// The asset that Resources.Load or LoadAsset gives: built, but not in the scene and not awake.
		internal static GameObject LoadTemplate(string _name, byte[] _json)
		{
			JsonElement spec;
			using (JsonDocument document = Serializer.Parse(Web.Text(_json)))
				spec = document.RootElement.Clone();
			Type type = Types.Find(_name);
			if (type != null && !typeof(Component).IsAssignableFrom(type))
				type = null;
			return Build(new PrefabNode(_name, type, spec, 0, type == null ? new Type[0] : new[] { type }));
		}

		// A fresh object tree from the node, outside the scene; UnityEvent paths start at its root.
		internal static GameObject Build(PrefabNode _node)
		{
			List<EventTarget> events = new List<EventTarget>();
			GameObject root = BuildObject(_node, null, events);
			foreach (EventTarget target in events)
			{
				// Field and event links are resolved only once the whole tree exists, by path from
				// its root, where Unity stores direct references.
				Transform found = target.m_sPath == string.Empty ? root.m_Transform : root.m_Transform.Find(target.m_sPath);
				if (found == null)
					Debug.LogWarning("[prefab] " + _node.m_sName + ": no object at '" + target.m_sPath + "' for " + (target.m_Field != null ? target.m_Field.Name : "an event"));
				else if (target.m_Field != null)
					target.m_Field.SetValue(target.m_Owner, target.m_Field.FieldType == typeof(GameObject) ? found.m_GameObject : (object)found.m_GameObject.FindComponent(target.m_Field.FieldType));
				else
					target.m_Event.AddPersistentCall(found.m_GameObject, target.m_sMethod);
			}
			return root;
		}

		private static GameObject BuildObject(PrefabNode _node, Transform _parent, List<EventTarget> _events)
		{
			GameObject gameObject = new GameObject(_node.m_sName, false);
			gameObject.m_Spec = _node;
			JsonElement spec = _node.m_Spec;
			bool hasSpec = spec.ValueKind == JsonValueKind.Object;
			// "parent": the child sits under an empty object of that name, made once.
			if (_parent != null && hasSpec && spec.TryGetProperty("parent", out JsonElement holder))
			{
				Transform found = _parent.Find(holder.GetString());
				if (found == null)
				{
					found = new GameObject(holder.GetString(), false).m_Transform;
					found.SetParentRaw(_parent);
				}
				_parent = found;
			}
			if (_parent != null)
				gameObject.m_Transform.SetParentRaw(_parent);

			if (hasSpec && spec.TryGetProperty("inactive", out JsonElement inactive) && inactive.ValueKind == JsonValueKind.True)
				gameObject.m_bActiveSelf = false;

			// "tag": a tag that the code finds the object by (kTAG).
			if (hasSpec && spec.TryGetProperty("tag", out JsonElement tag))
				gameObject.tag = tag.GetString();

			List<Component> targets = new List<Component>();
			if (_node.m_Type != null && _node.m_Type != typeof(GameObject))
				targets.Add(Scene.AddComponent(gameObject, _node.m_Type, false));

			if (hasSpec && spec.TryGetProperty("components", out JsonElement components))
			{
				foreach (JsonElement componentName in components.EnumerateArray())
				{
					Type type = Types.Find(componentName.GetString());
					if (type == null || !typeof(Component).IsAssignableFrom(type))
						Debug.LogWarning("[prefab] " + _node.m_sName + ": no component class " + componentName.GetString());
					else
						targets.Add(Scene.AddComponent(gameObject, type, false));
				}
			}

			if (hasSpec && spec.TryGetProperty("depth", out JsonElement depth))
			{
				Type panelType = Types.Find("UIPanel");
				if (panelType == null)
					Debug.LogWarning("[prefab] " + _node.m_sName + ": no UIPanel class for the depth");
				else
				{
					Component panel = gameObject.FindComponent(panelType) ?? Scene.AddComponent(gameObject, panelType, false);
					SetMember(panel, "depth", depth);
				}
			}

			if (hasSpec && spec.TryGetProperty("animation", out JsonElement clip))
			{
				Animation animation = gameObject.GetComponent<Animation>() ?? (Animation)Scene.AddComponent(gameObject, typeof(Animation), false);
				animation.m_bHasClip = true;
				animation.m_fLength = clip.TryGetProperty("length", out JsonElement length) ? (float)length.GetDouble() : 0f;
				animation.m_sEvent = clip.TryGetProperty("event", out JsonElement name) ? name.GetString() : null;
				animation.playAutomatically = clip.TryGetProperty("auto", out JsonElement auto) && auto.ValueKind == JsonValueKind.True;
			}

			JsonElement fields = hasSpec && spec.TryGetProperty("fields", out JsonElement given) ? given : default(JsonElement);
			HashSet<string> used = new HashSet<string>();
			foreach (Component component in targets)
				FillFields(component, _node, fields, used, gameObject, _events);
			// "enabled": false: this object's own component starts disabled.
			if (hasSpec && spec.TryGetProperty("enabled", out JsonElement enabled) && enabled.ValueKind == JsonValueKind.False && targets.Count > 0 && targets[0] is Behaviour behaviour)
				behaviour.enabled = false;
			if (fields.ValueKind == JsonValueKind.Object)
			{
				foreach (JsonProperty property in fields.EnumerateObject())
				{
					if (!used.Contains(property.Name))
						Debug.LogWarning("[prefab] " + _node.m_sName + ": no field " + property.Name);
				}
			}
			return gameObject;
		}

		private static void FillFields(Component _component, PrefabNode _node, JsonElement _fields, HashSet<string> _used, GameObject _owner, List<EventTarget> _events)
		{
			foreach (FieldInfo field in Serializer.Fields(_component.GetType()))
			{
				Type type = field.FieldType;
				JsonElement value = default(JsonElement);
				if (_fields.ValueKind == JsonValueKind.Object && _fields.TryGetProperty(field.Name, out value))
					_used.Add(field.Name);
				Type element = Serializer.ElementType(type);

				if (typeof(Object).IsAssignableFrom(type) && value.ValueKind == JsonValueKind.Object && value.TryGetProperty("target", out JsonElement at))
				{
					EventTarget target = new EventTarget();
					target.m_sPath = at.GetString();
					target.m_Owner = _component;
					target.m_Field = field;
					_events.Add(target);
				}
				else if (typeof(Object).IsAssignableFrom(type))
				{
					Object reference = Reference(field.Name, type, value, _node, _owner, _events);
					if (reference != null)
						field.SetValue(_component, reference);
				}
				else if (element != null && typeof(Object).IsAssignableFrom(element))
				{
					IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
					if (value.ValueKind == JsonValueKind.Number)
					{
						for (int i = 0, count = value.GetInt32(); i < count; i++)
							list.Add(Reference(field.Name + "_" + i, element, default(JsonElement), _node, _owner, _events));
					}
					else if (value.ValueKind == JsonValueKind.Array)
					{
						int i = 0;
						foreach (JsonElement item in value.EnumerateArray())
						{
							list.Add(Reference(field.Name + "_" + i, element, item, _node, _owner, _events));
							i++;
						}
					}
					if (type.IsArray)
					{
						Array array = Array.CreateInstance(element, list.Count);
						list.CopyTo(array, 0);
						field.SetValue(_component, array);
					}
					else
						field.SetValue(_component, list);
				}
				else if (typeof(UnityEventBase).IsAssignableFrom(type))
				{
					UnityEventBase unityEvent = (UnityEventBase)(field.GetValue(_component) ?? Activator.CreateInstance(type, true));
					field.SetValue(_component, unityEvent);
					if (value.ValueKind == JsonValueKind.Object)
					{
						EventTarget target = new EventTarget();
						target.m_Event = unityEvent;
						target.m_sPath = value.TryGetProperty("target", out JsonElement path) ? path.GetString() : string.Empty;
						target.m_sMethod = value.GetProperty("method").GetString();
						_events.Add(target);
					}
				}
				else if (value.ValueKind != JsonValueKind.Undefined)
					field.SetValue(_component, Serializer.Read(value, type, field.GetValue(_component)));
				else if (field.GetValue(_component) == null && Serializer.IsSerializable(type))
					field.SetValue(_component, EmptyValue(type));
			}
		}

		// What Unity's serializer leaves in a field that the prefab did not set: "", an empty list,
		// a default object.
		private static object EmptyValue(Type _type)
		{
			if (_type == typeof(string))
				return string.Empty;
			if (_type.IsArray)
				return Array.CreateInstance(_type.GetElementType(), 0);
			return _type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(_type, true) : null;
		}

		// The object for a field of an engine object type: a prefab or asset by path, a child made
		// for the field, or null.
		private static Object Reference(string _name, Type _type, JsonElement _spec, PrefabNode _node, GameObject _owner, List<EventTarget> _events)
		{
			if (_spec.ValueKind == JsonValueKind.Object && _spec.TryGetProperty("prefab", out JsonElement path))
				return Resources.Load(path.GetString(), _type);
			if (_spec.ValueKind == JsonValueKind.Null)
				return null;

			bool isObject = _type == typeof(GameObject) || typeof(Component).IsAssignableFrom(_type);
			if (!isObject)
			{
				// "asset": a ScriptableObject filled from Assets/Resources/<path>.asset (JSON).
				if (_spec.ValueKind == JsonValueKind.Object && _spec.TryGetProperty("asset", out JsonElement file))
				{
					using (JsonDocument document = Serializer.Parse(System.IO.File.ReadAllText(System.IO.Path.Combine(Application.AssetsDir, "Resources", file.GetString() + ".asset"))))
						_spec = document.RootElement.Clone();
				}
				if (typeof(ScriptableObject).IsAssignableFrom(_type) && _spec.ValueKind == JsonValueKind.Object && !_type.IsAbstract)
				{
					Object asset = (Object)Activator.CreateInstance(_type, true);
					asset.name = _name;
					Serializer.Fill(asset, _spec);
					return asset;
				}
				return null;
			}

			bool given = _spec.ValueKind == JsonValueKind.Object;
			bool component = _type != typeof(GameObject) && _type != typeof(Transform);
			// Unity leaves an unassigned object reference null, but here an unset GameObject or
			// Component field gets a new child built for it. The exceptions are when the node is
			// already kMAX_DEPTH (4) deep, when the type is abstract, or when a component of that
			// type is already on the path, such as a field of type A inside A's own child.
			if (!given && (_node.m_nDepth >= kMAX_DEPTH || _type.IsAbstract || (component && _node.m_Ancestors.Contains(_type))))
				return null;

			Type carried = _type.IsAbstract ? null : _type;
			Type[] ancestors = component ? _node.m_Ancestors.Concat(new[] { _type }).ToArray() : _node.m_Ancestors;
			GameObject child = BuildObject(new PrefabNode(_name, carried, _spec, _node.m_nDepth + 1, ancestors), _owner.m_Transform, _events);
			if (_type == typeof(GameObject))
				return child;
			return child.FindComponent(_type);
		}

		private static void SetMember(object _target, string _name, JsonElement _value)
		{
			PropertyInfo property = _target.GetType().GetProperty(_name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (property != null && property.CanWrite)
			{
				property.SetValue(_target, Serializer.Read(_value, property.PropertyType, property.GetValue(_target)));
				return;
			}
			FieldInfo field = _target.GetType().GetField(_name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (field != null)
				field.SetValue(_target, Serializer.Read(_value, field.FieldType, field.GetValue(_target)));
		}
	}

	// Classes by name: global namespace first, then Bratara, then UnityEngine, then any namespace.
	internal static class Types
	{
		private static readonly Dictionary<string, Type>	s_Cache		=	new Dictionary<string, Type>();
		private static bool									s_bGameLoaded;

		internal static Type Find(string _name)
		{
			lock (s_Cache)
			{
				if (s_Cache.TryGetValue(_name, out Type cached))
					return cached;
				if (!s_bGameLoaded)
				{
					s_bGameLoaded = true;
					try
					{
						Assembly.Load(new AssemblyName("Game"));
					}
					catch (Exception)
					{
					}
				}
				Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
				Type found = null;
				foreach (string candidate in new[] { _name, "Bratara." + _name, "UnityEngine." + _name })
				{
					foreach (Assembly assembly in assemblies)
					{
						found = found ?? assembly.GetType(candidate);
					}
				}
				if (found == null)
				{
					foreach (Assembly assembly in assemblies)
					{
						try
						{
							found = found ?? assembly.GetTypes().FirstOrDefault(_t => _t.Name == _name);
						}
						catch (ReflectionTypeLoadException)
						{
						}
					}
				}
				s_Cache[_name] = found;
				return found;
			}
		}
	}
}
