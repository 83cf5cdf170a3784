/*
 * Stores values in Unity PlayerPrefs. Strings and ints are keyed by an enum member's name. Whole
 * objects are serialized with JsonUtility, keyed by their type's simple name, and optionally
 * Base64-encoded through EncryptManager. Save and Load of one type must use the same kTYPE.
 */
namespace Bratara
{
	using System;
	using UnityEngine;


	public sealed class PreferenceManager : SingletonObject<PreferenceManager>
	{
		#region Basic
		public void SaveString(Enum _type, string _value)
		{
			// The key is only the member name, so members with the same name in different enums
			// share one key.
			PlayerPrefs.SetString(_type.ToString(), _value);
		}

		public string LoadString(Enum _type, string _defaultValue)
		{
			return PlayerPrefs.GetString(_type.ToString(), _defaultValue);
		}

		public void SaveInt(Enum _type, int _value)
		{
			PlayerPrefs.SetInt(_type.ToString(), _value);
		}

		public int LoadInt(Enum _type, int _defaultValue)
		{
			return PlayerPrefs.GetInt(_type.ToString(), _defaultValue);
		}

		public bool HasKey(Enum _type)
		{
			return PlayerPrefs.HasKey(_type.ToString());
		}
		#endregion

		#region Json Type(Key:Class name)
		public void Save<T>(T _t, EncryptManager.kTYPE _type = EncryptManager.kTYPE.None) where T : class
		{
			string _jSon = JsonUtility.ToJson(_t);

			if (_type == EncryptManager.kTYPE.Base64)
				_jSon = SingletonObject<EncryptManager>.Instance.EncryptBase64(_jSon);

			Type type = typeof(T);
			// Keyed by Type.Name without the namespace, so two classes with the same name
			// overwrite each other.
			PlayerPrefs.SetString(type.Name, _jSon);
		}

		public T Load<T>(EncryptManager.kTYPE _type = EncryptManager.kTYPE.None) where T : class, new()
		{
			Type type = typeof(T);
			string _jSon = PlayerPrefs.GetString(type.Name);

			// With nothing stored, a fresh T is serialized and read back, which returns a default
			// instance. Base64 decoding is applied only to stored data.
			if(string.IsNullOrEmpty(_jSon))
			{
				T _t = new T();
				_jSon = JsonUtility.ToJson(_t);
				_t = null;
			}

			else if (_type == EncryptManager.kTYPE.Base64)
				_jSon = SingletonObject<EncryptManager>.Instance.DecryptBase64(_jSon);

			return JsonUtility.FromJson<T>(_jSon);
		}

		public bool HasKey<T>()
		{
			Type type = typeof(T);
			return PlayerPrefs.HasKey(type.Name.ToString());
		}
		#endregion
	}
}
