// Stand-in for Unity's AssetBundle (a zip of asset paths), AssetBundleManifest, Hash128 and Caching (files under the persistent folder).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text.Json;

namespace UnityEngine
{
	public sealed class AssetBundle : Object
	{
		private readonly Dictionary<string, byte[]>	m_Entries	=	new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
		private readonly Dictionary<string, Object>	m_Loaded	=	new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		private AssetBundle()
		{
		}

		internal static AssetBundle FromBytes(string _name, byte[] _zip)
		{
			AssetBundle bundle = new AssetBundle();
			bundle.name = _name;
			using (ZipArchive archive = new ZipArchive(new MemoryStream(_zip), ZipArchiveMode.Read))
			{
				foreach (ZipArchiveEntry entry in archive.Entries)
				{
					if (entry.FullName.EndsWith("/"))
						continue;
					MemoryStream content = new MemoryStream();
					using (Stream stream = entry.Open())
						stream.CopyTo(content);
					bundle.m_Entries[entry.FullName] = content.ToArray();
				}
			}
			return bundle;
		}

		// By full asset path, or else by file name with or without extension (case-insensitive).
		public T LoadAsset<T>(string _name) where T : Object
		{
			if (m_bDestroyed)
				return null;
			string key = null;
			if (m_Entries.ContainsKey(_name))
				key = _name;
			else
			{
				foreach (string entry in m_Entries.Keys)
				{
					if (string.Equals(Path.GetFileName(entry), _name, StringComparison.OrdinalIgnoreCase) || string.Equals(Path.GetFileNameWithoutExtension(entry), _name, StringComparison.OrdinalIgnoreCase))
					{
						key = entry;
						break;
					}
				}
			}
			if (key == null)
				return null;

			if (!m_Loaded.TryGetValue(key, out Object asset) || IsNull(asset))
			{
				if (key == "AssetBundleManifest")
					asset = new AssetBundleManifest(m_Entries[key]);
				else
					asset = Assets.Create(Path.GetFileNameWithoutExtension(key), Path.GetExtension(key), m_Entries[key]);
				m_Loaded[key] = asset;
			}
			return Assets.As(asset, typeof(T)) as T;
		}

		// With true, every asset loaded from the bundle is destroyed too.
		public void Unload(bool _unloadAllLoadedObjects)
		{
			if (_unloadAllLoadedObjects)
			{
				foreach (Object asset in m_Loaded.Values)
				{
					if (asset != null)
						asset.m_bDestroyed = true;
				}
			}
			m_Loaded.Clear();
			m_bDestroyed = true;
		}
	}

	// The manifest entry: JSON {"<bundle>": "<32 hex hash>", ...}.
	public sealed class AssetBundleManifest : Object
	{
		private readonly List<string>					m_Names		=	new List<string>();
		private readonly Dictionary<string, Hash128>	m_Hashes	=	new Dictionary<string, Hash128>();

		internal AssetBundleManifest(byte[] _json)
		{
			name = "AssetBundleManifest";
			using (JsonDocument document = JsonDocument.Parse(_json))
			{
				foreach (JsonProperty property in document.RootElement.EnumerateObject())
				{
					m_Names.Add(property.Name);
					m_Hashes[property.Name] = Hash128.Parse(property.Value.GetString());
				}
			}
		}

		public string[] GetAllAssetBundles()
		{
			return m_Names.ToArray();
		}

		public Hash128 GetAssetBundleHash(string _assetBundleName)
		{
			return m_Hashes.TryGetValue(_assetBundleName, out Hash128 hash) ? hash : new Hash128();
		}
	}

	public struct Hash128 : IEquatable<Hash128>
	{
		private ulong m_uHigh;
		private ulong m_uLow;

		// 32 hex digits; anything else gives the zero hash.
		public static Hash128 Parse(string _hashString)
		{
			Hash128 hash = new Hash128();
			if (_hashString != null && _hashString.Length == 32)
			{
				try
				{
					hash.m_uHigh = Convert.ToUInt64(_hashString.Substring(0, 16), 16);
					hash.m_uLow = Convert.ToUInt64(_hashString.Substring(16, 16), 16);
				}
				catch (FormatException)
				{
					hash = new Hash128();
				}
			}
			return hash;
		}

		internal bool IsZero
		{
			get { return m_uHigh == 0 && m_uLow == 0; }
		}

		public override string ToString()
		{
			return m_uHigh.ToString("x16") + m_uLow.ToString("x16");
		}

		public bool Equals(Hash128 _other)
		{
			return m_uHigh == _other.m_uHigh && m_uLow == _other.m_uLow;
		}

		public override bool Equals(object _other)
		{
			return _other is Hash128 && Equals((Hash128)_other);
		}

		public override int GetHashCode()
		{
			return m_uHigh.GetHashCode() ^ m_uLow.GetHashCode();
		}

		public static bool operator ==(Hash128 _a, Hash128 _b)
		{
			return _a.Equals(_b);
		}

		public static bool operator !=(Hash128 _a, Hash128 _b)
		{
			return !_a.Equals(_b);
		}
	}

	public struct CachedAssetBundle
	{
		private readonly string		m_sName;
		private readonly Hash128	m_Hash;

		public CachedAssetBundle(string _name, Hash128 _hash)
		{
			m_sName = _name;
			m_Hash = _hash;
		}

		internal string Name
		{
			get { return m_sName; }
		}

		internal Hash128 Hash
		{
			get { return m_Hash; }
		}
	}

	// Bundles kept as <persistent>/UnityCache/<name>/<hash>/__data.
	public static class Caching
	{
		public static bool ready
		{
			// Always true here; Unity reports false until its cache system is ready.
			get { return true; }
		}

		public static bool IsVersionCached(CachedAssetBundle _bundle)
		{
			return File.Exists(FilePath(_bundle));
		}

		public static bool ClearAllCachedVersions(string _assetBundleName)
		{
			string dir = Path.Combine(Root, _assetBundleName);
			if (Directory.Exists(dir))
				Directory.Delete(dir, true);
			return true;
		}

		private static string Root
		{
			get { return Path.Combine(Application.persistentDataPath, "UnityCache"); }
		}

		internal static string FilePath(CachedAssetBundle _bundle)
		{
			return Path.Combine(Root, _bundle.Name ?? string.Empty, _bundle.Hash.ToString(), "__data");
		}
	}
}
