// Stand-in for Unity's PlayerPrefs: ints and strings kept in <persistentDataPath>/PlayerPrefs.json, written on every change.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// Unlike Unity's PlayerPrefs, this stub offers no Save, DeleteAll, float keys or GetInt
	/// without a default.
	/// </summary>
	public static class PlayerPrefs
	{
		private static Dictionary<string, int>		s_Ints;
		private static Dictionary<string, string>	s_Strings;

		private static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
		}

		internal static void Reload()
		{
			s_Ints = null;
			s_Strings = null;
		}

		private static void Load()
		{
			if (s_Ints != null)
				return;
			s_Ints = new Dictionary<string, int>();
			s_Strings = new Dictionary<string, string>();
			if (!File.Exists(FilePath))
				return;
			using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(FilePath)))
			{
				foreach (JsonProperty entry in document.RootElement.GetProperty("int").EnumerateObject())
					s_Ints[entry.Name] = entry.Value.GetInt32();
				foreach (JsonProperty entry in document.RootElement.GetProperty("string").EnumerateObject())
					s_Strings[entry.Name] = entry.Value.GetString();
			}
		}

		private static void Write()
		{
			Dictionary<string, object> file = new Dictionary<string, object>();
			file["int"] = s_Ints;
			file["string"] = s_Strings;
			File.WriteAllText(FilePath, JsonSerializer.Serialize(file));
		}

		public static void SetInt(string _key, int _value)
		{
			Load();
			s_Strings.Remove(_key);
			s_Ints[_key] = _value;
			Write();
		}

		public static int GetInt(string _key, int _defaultValue)
		{
			Load();
			return s_Ints.TryGetValue(_key, out int value) ? value : _defaultValue;
		}

		public static void SetString(string _key, string _value)
		{
			Load();
			s_Ints.Remove(_key);
			s_Strings[_key] = _value;
			Write();
		}

		public static string GetString(string _key)
		{
			return GetString(_key, string.Empty);
		}

		public static string GetString(string _key, string _defaultValue)
		{
			Load();
			return s_Strings.TryGetValue(_key, out string value) ? value : _defaultValue;
		}

		public static bool HasKey(string _key)
		{
			Load();
			return s_Ints.ContainsKey(_key) || s_Strings.ContainsKey(_key);
		}

		public static void DeleteKey(string _key)
		{
			Load();
			s_Ints.Remove(_key);
			s_Strings.Remove(_key);
			Write();
		}
	}
}
