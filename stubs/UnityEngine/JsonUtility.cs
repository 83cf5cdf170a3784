// Stand-in for Unity's JsonUtility: Unity's serializer rules (public and [SerializeField] fields, [Serializable] nested types, lists, enums as ints).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.Json;

#pragma warning disable SYSLIB0050 // the [Serializable]/[NonSerialized] flags are what Unity reads

namespace UnityEngine
{
	public static class JsonUtility
	{
		// Missing keys keep the values the constructor gave; unknown keys are ignored.
		public static T FromJson<T>(string _json)
		{
			if (string.IsNullOrEmpty(_json))
				return default(T);
			// Any type with a constructor is created here, including script and ScriptableObject
			// types, while Unity's FromJson refuses those with an ArgumentException and needs
			// FromJsonOverwrite for them.
			object target = Activator.CreateInstance(typeof(T), true);
			JsonDocument document;
			try
			{
				document = Serializer.Parse(_json);
			}
			catch (JsonException e)
			{
				throw new ArgumentException("JSON parse error: " + e.Message);
			}
			using (document)
			{
				// JSON whose root is not an object leaves the new instance untouched here, while
				// Unity's FromJson throws an ArgumentException for it.
				if (document.RootElement.ValueKind == JsonValueKind.Object)
					Serializer.Fill(target, document.RootElement);
			}
			return (T)target;
		}

		public static string ToJson(object _obj)
		{
			if (_obj == null)
				return string.Empty;
			StringBuilder builder = new StringBuilder();
			Serializer.WriteObject(builder, _obj, 0);
			return builder.ToString();
		}
	}

	// Unity's serialization rules, shared by JsonUtility and the prefab builder.
	internal static class Serializer
	{
		private static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

		internal static JsonDocument Parse(string _json)
		{
			return JsonDocument.Parse(_json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
		}

		// Public or [SerializeField] instance fields, base class first; not readonly, not [NonSerialized].
		internal static FieldInfo[] Fields(Type _type)
		{
			lock (s_Fields)
			{
				if (s_Fields.TryGetValue(_type, out FieldInfo[] cached))
					return cached;
				List<Type> chain = new List<Type>();
				for (Type type = _type; type != null && type != typeof(object) && type != typeof(Object) && type != typeof(Component)
					&& type != typeof(Behaviour) && type != typeof(MonoBehaviour) && type != typeof(ScriptableObject); type = type.BaseType)
					chain.Insert(0, type);
				List<FieldInfo> fields = new List<FieldInfo>();
				foreach (Type type in chain)
				{
					foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if ((field.IsPublic || field.IsDefined(typeof(SerializeField), true)) && !field.IsInitOnly && !field.IsNotSerialized)
							fields.Add(field);
					}
				}
				cached = fields.ToArray();
				s_Fields[_type] = cached;
				return cached;
			}
		}

		private static bool IsPlain(Type _type)
		{
			return (_type.IsPrimitive && _type != typeof(IntPtr) && _type != typeof(UIntPtr)) || _type == typeof(string) || _type.IsEnum;
		}

		// A [Serializable] class or struct of our own (not a collection, delegate or engine object).
		internal static bool IsSerializableClass(Type _type)
		{
			return (_type.Attributes & TypeAttributes.Serializable) != 0 && !_type.IsGenericType && !_type.IsAbstract && !_type.IsInterface
				&& !IsPlain(_type) && _type.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(_type) && !typeof(Object).IsAssignableFrom(_type);
		}

		internal static Type ElementType(Type _type)
		{
			if (_type.IsArray && _type.GetArrayRank() == 1)
				return _type.GetElementType();
			if (_type.IsGenericType && _type.GetGenericTypeDefinition() == typeof(List<>))
				return _type.GetGenericArguments()[0];
			return null;
		}

		/// <summary>
		/// Fields that hold engine objects fail this test, so they are skipped both when reading
		/// and when writing, while Unity's JsonUtility writes such references as an instance ID.
		/// </summary>
		internal static bool IsSerializable(Type _type)
		{
			Type element = ElementType(_type);
			if (element != null)
				return ElementType(element) == null && (IsPlain(element) || IsSerializableClass(element));
			return IsPlain(_type) || IsSerializableClass(_type);
		}

		internal static void Fill(object _target, JsonElement _object)
		{
			foreach (FieldInfo field in Fields(_target.GetType()))
			{
				if (IsSerializable(field.FieldType) && _object.TryGetProperty(field.Name, out JsonElement value))
					field.SetValue(_target, Read(value, field.FieldType, field.GetValue(_target)));
			}
		}

		// The value of _element as _type; _current when the element does not fit. Numbers and
		// bools are also read from strings.
		internal static object Read(JsonElement _element, Type _type, object _current)
		{
			if (_element.ValueKind == JsonValueKind.Null || _element.ValueKind == JsonValueKind.Undefined)
				return _current;
			if (_type == typeof(string))
				return _element.ValueKind == JsonValueKind.String ? _element.GetString() : _element.GetRawText();
			string text = _element.ValueKind == JsonValueKind.String ? _element.GetString() : _element.GetRawText();
			if (_type == typeof(bool))
			{
				if (_element.ValueKind == JsonValueKind.Number)
					return _element.GetDouble() != 0;
				return bool.TryParse(text, out bool flag) ? flag : _current;
			}
			if (_type.IsEnum)
			{
				if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out long number))
					return Enum.ToObject(_type, number);
				return Enum.TryParse(_type, text, false, out object named) ? named : _current;
			}
			if (_type.IsPrimitive)
			{
				try
				{
					if (_type == typeof(float) || _type == typeof(double))
						return Convert.ChangeType(double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture), _type, CultureInfo.InvariantCulture);
					if (long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out long whole))
						return Convert.ChangeType(whole, _type, CultureInfo.InvariantCulture);
					return Convert.ChangeType((long)double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture), _type, CultureInfo.InvariantCulture);
				}
				catch (Exception e) when (e is FormatException || e is OverflowException || e is InvalidCastException)
				{
					return _current;
				}
			}
			Type element = ElementType(_type);
			if (element != null)
			{
				if (_element.ValueKind != JsonValueKind.Array)
					return _current;
				IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
				foreach (JsonElement item in _element.EnumerateArray())
					list.Add(Read(item, element, Default(element)));
				if (!_type.IsArray)
					return list;
				Array array = Array.CreateInstance(element, list.Count);
				list.CopyTo(array, 0);
				return array;
			}
			if (_element.ValueKind != JsonValueKind.Object)
				return _current;
			object target = _current ?? Activator.CreateInstance(_type, true);
			Fill(target, _element);
			return target;
		}

		private static object Default(Type _type)
		{
			if (_type == typeof(string))
				return string.Empty;
			return _type.IsValueType ? Activator.CreateInstance(_type) : null;
		}

		internal static void WriteObject(StringBuilder _builder, object _value, int _depth)
		{
			_builder.Append('{');
			bool first = true;
			foreach (FieldInfo field in Fields(_value.GetType()))
			{
				if (!IsSerializable(field.FieldType))
					continue;
				if (!first)
					_builder.Append(',');
				first = false;
				WriteString(_builder, field.Name);
				_builder.Append(':');
				WriteValue(_builder, field.GetValue(_value), field.FieldType, _depth + 1);
			}
			_builder.Append('}');
		}

		// Nulls are written as Unity writes them: "" for strings, [] for lists, a default object.
		private static void WriteValue(StringBuilder _builder, object _value, Type _type, int _depth)
		{
			if (_type == typeof(string))
				WriteString(_builder, (string)_value ?? string.Empty);
			else if (_type == typeof(bool))
				_builder.Append((bool)_value ? "true" : "false");
			else if (_type.IsEnum)
				_builder.Append(Convert.ToInt64(_value).ToString(CultureInfo.InvariantCulture));
			else if (_type == typeof(float) || _type == typeof(double))
			{
				string number = _type == typeof(float) ? ((float)_value).ToString("R", CultureInfo.InvariantCulture) : ((double)_value).ToString("R", CultureInfo.InvariantCulture);
				if (number.IndexOfAny(new[] { '.', 'E', 'N', 'I' }) < 0)
					number += ".0";
				_builder.Append(number);
			}
			else if (_type.IsPrimitive)
				_builder.Append(Convert.ToString(_value, CultureInfo.InvariantCulture));
			else if (ElementType(_type) != null)
			{
				_builder.Append('[');
				if (_value != null)
				{
					bool first = true;
					foreach (object item in (IEnumerable)_value)
					{
						if (!first)
							_builder.Append(',');
						first = false;
						WriteValue(_builder, item, ElementType(_type), _depth);
					}
				}
				_builder.Append(']');
			}
			else if (_depth > 10)
				_builder.Append("{}");
			else
				WriteObject(_builder, _value ?? Activator.CreateInstance(_type, true), _depth);
		}

		private static void WriteString(StringBuilder _builder, string _text)
		{
			_builder.Append('"');
			foreach (char c in _text)
			{
				switch (c)
				{
					case '"': _builder.Append("\\\""); break;
					case '\\': _builder.Append("\\\\"); break;
					case '\n': _builder.Append("\\n"); break;
					case '\r': _builder.Append("\\r"); break;
					case '\t': _builder.Append("\\t"); break;
					default:
						if (c < 0x20)
							_builder.Append("\\u").Append(((int)c).ToString("x4"));
						else
							_builder.Append(c);
						break;
				}
			}
			_builder.Append('"');
		}
	}
}
