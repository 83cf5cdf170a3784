// Stand-in for the bundle host: each bundle folder packed as a zip, plus the manifest bundle and BundleData.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed class BundleHost
	{
		private const string kMANIFEST_NAME = "Android";
		private const string kBUNDLE_DATA = "BundleData.json";
		private const string kASSET_PATH = "Assets/Editor Default Resources/BundleResources/";
		private static readonly string[] kFOLDERS = { "Atlas", "Scripts", "Sound", "Textures" };
		private static readonly DateTimeOffset kENTRY_TIME = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);

		private readonly object m_Lock = new object();
		private Dictionary<string, byte[]> m_Files;

		// BundleData.json packs the folders anew, so a client starting up sees the current content;
		// the bundles it then fetches come from that packing.
		public byte[] GetFile(string _name)
		{
			lock (m_Lock)
			{
				if (m_Files == null || _name == kBUNDLE_DATA)
					Pack();

				return m_Files.TryGetValue(_name, out var bytes) ? bytes : null;
			}
		}

		private void Pack()
		{
			string assets = FindAssets();
			var files = new Dictionary<string, byte[]>();
			var hashes = new JsonObject();
			var sizes = new JsonObject();
			long total = 0;
			foreach (string folder in kFOLDERS)
			{
				string name = folder.ToLowerInvariant();
				var entries = new SortedDictionary<string, byte[]>(StringComparer.Ordinal);
				string dir = assets == null ? null : Path.Combine(assets, "Editor Default Resources", "BundleResources", folder);
				if (dir != null && Directory.Exists(dir))
				{
					foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
						entries[kASSET_PATH + folder + "/" + Path.GetRelativePath(dir, file).Replace('\\', '/')] = File.ReadAllBytes(file);
				}

				byte[] zip = Zip(entries);
				files[name] = zip;
				hashes[name] = Hash(zip);
				sizes[name] = zip.Length;
				total += zip.Length;
			}

			var manifest = new SortedDictionary<string, byte[]>(StringComparer.Ordinal);
			manifest["AssetBundleManifest"] = Encoding.UTF8.GetBytes(hashes.ToJsonString());
			byte[] manifestZip = Zip(manifest);
			files[kMANIFEST_NAME] = manifestZip;

			var data = new JsonObject
			{
				["MANIFEST_NAME"] = kMANIFEST_NAME,
				["HASH"] = Hash(manifestZip),
				["BUNDLE_SIZE"] = sizes,
				["TOTAL_SIZE"] = total,
			};
			files[kBUNDLE_DATA] = Encoding.UTF8.GetBytes(data.ToJsonString());
			m_Files = files;
			Console.WriteLine($"[bundles] packed from {assets ?? "(no Assets folder)"}: {hashes.ToJsonString()}");
		}

		/// <summary>
		/// Each bundle here is a plain zip archive, not a Unity AssetBundle file, and the manifest
		/// is a zip holding JSON of MD5 hashes, not Unity's manifest.
		/// </summary>
		private static byte[] Zip(SortedDictionary<string, byte[]> _entries)
		{
			using (var stream = new MemoryStream())
			{
				using (var archive = new ZipArchive(stream, ZipArchiveMode.Create, true))
				{
					foreach (var pair in _entries)
					{
						var entry = archive.CreateEntry(pair.Key, CompressionLevel.Optimal);
						entry.LastWriteTime = kENTRY_TIME;
						using (var output = entry.Open())
							output.Write(pair.Value, 0, pair.Value.Length);
					}
				}

				return stream.ToArray();
			}
		}

		private static string Hash(byte[] _bytes)
		{
			return Convert.ToHexStringLower(MD5.HashData(_bytes));
		}

		// GAME_ASSETS_DIR, else the Assets folder found walking up from the current directory or
		// from the program's folder.
		private static string FindAssets()
		{
			string env = Environment.GetEnvironmentVariable("GAME_ASSETS_DIR");
			if (!string.IsNullOrEmpty(env))
				return Path.GetFullPath(env);

			foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
			{
				for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
				{
					string assets = Path.Combine(dir.FullName, "Assets");
					if (Directory.Exists(assets))
						return assets;
				}
			}

			return null;
		}
	}
}
