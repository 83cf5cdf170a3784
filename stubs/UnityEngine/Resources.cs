// Stand-in for Unity's Resources and file assets: Assets/Resources/<path>.<ext> as prefab, TextAsset, Texture2D or AudioClip.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	public static class Resources
	{
		private static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

		public static Object Load(string _path)
		{
			return Load(_path, typeof(Object));
		}

		public static T Load<T>(string _path) where T : Object
		{
			return Load(_path, typeof(T)) as T;
		}

		// Files named like the path (case-insensitive), any extension; the first one whose asset
		// fits the requested type wins, prefabs first.
		internal static Object Load(string _path, Type _type)
		{
			string dir = Path.Combine(Application.AssetsDir, "Resources");
			string[] parts = _path.Replace('\\', '/').Split('/');
			for (int i = 0; i < parts.Length - 1 && dir != null; i++)
				dir = FindEntry(Directory.GetDirectories(dir), parts[i]);
			if (dir == null)
				return null;

			List<string> files = new List<string>();
			foreach (string file in Directory.GetFiles(dir))
			{
				if (string.Equals(Path.GetFileNameWithoutExtension(file), parts[parts.Length - 1], StringComparison.OrdinalIgnoreCase) && !file.EndsWith(".meta", StringComparison.OrdinalIgnoreCase))
					files.Add(file);
			}
			files.Sort((_a, _b) => (Path.GetExtension(_b).ToLowerInvariant() == ".prefab").CompareTo(Path.GetExtension(_a).ToLowerInvariant() == ".prefab"));
			foreach (string file in files)
			{
				if (!s_Cache.TryGetValue(file, out Object asset) || Object.IsNull(asset))
				{
					asset = Assets.Create(Path.GetFileNameWithoutExtension(file), Path.GetExtension(file), File.ReadAllBytes(file));
					s_Cache[file] = asset;
				}
				Object fitting = Assets.As(asset, _type);
				if (fitting != null)
					return fitting;
			}
			return null;
		}

		private static string FindEntry(string[] _entries, string _name)
		{
			foreach (string entry in _entries)
			{
				if (string.Equals(Path.GetFileName(entry), _name, StringComparison.OrdinalIgnoreCase))
					return entry;
			}
			return null;
		}

		internal static void Clear()
		{
			s_Cache.Clear();
		}
	}

	// Turns file bytes into an asset by extension (for Resources and asset bundles).
	internal static class Assets
	{
		internal static Object Create(string _name, string _extension, byte[] _bytes)
		{
			Object asset;
			switch (_extension.ToLowerInvariant())
			{
				case ".prefab":
					return Prefab.LoadTemplate(_name, _bytes);
				case ".json":
				case ".txt":
				case ".bytes":
				case ".csv":
				case ".xml":
					asset = new TextAsset(_bytes);
					break;
				case ".png":
				case ".jpg":
				case ".jpeg":
					Texture2D texture = new Texture2D(0, 0, TextureFormat.RGBA32, false);
					texture.LoadImage(_bytes);
					asset = texture;
					break;
				case ".wav":
				case ".ogg":
				case ".mp3":
					// The sound bytes are not read, so the clip holds no samples, length or
					// channels, unlike a Unity AudioClip.
					asset = new AudioClip();
					break;
				default:
					// Any other extension gives no asset, where Unity would import many more kinds
					// of file.
					return null;
			}
			asset.name = _name;
			return asset;
		}

		// The asset itself if it is of the type, or a prefab's component of that type.
		internal static Object As(Object _asset, Type _type)
		{
			if (_asset == null)
				return null;
			if (_type.IsInstanceOfType(_asset))
				return _asset;
			if (_asset is GameObject && typeof(Component).IsAssignableFrom(_type))
				return ((GameObject)_asset).FindComponent(_type);
			return null;
		}
	}

	public class TextAsset : Object
	{
		private readonly byte[] m_Bytes;

		internal TextAsset(byte[] _bytes)
		{
			m_Bytes = _bytes;
		}

		public string text
		{
			get { return Web.Text(m_Bytes); }
		}

		public byte[] bytes
		{
			get { return m_Bytes; }
		}
	}

	public sealed class AudioClip : Object
	{
		internal AudioClip()
		{
		}
	}

	public enum TextureFormat
	{
		RGBA32 = 4,
	}

	public class Texture : Object
	{
		internal int m_nWidth;
		internal int m_nHeight;

		internal Texture()
		{
		}

		public int width
		{
			get { return m_nWidth; }
		}

		public int height
		{
			get { return m_nHeight; }
		}
	}

	// Knows its size (read from PNG/JPEG headers) and keeps the loaded image bytes.
	public sealed class Texture2D : Texture
	{
		private byte[] m_Png;

		/// <summary>
		/// The format and mipChain arguments are ignored, and no pixel storage is made.
		/// </summary>
		public Texture2D(int _width, int _height, TextureFormat _format, bool _mipChain)
		{
			m_nWidth = _width;
			m_nHeight = _height;
		}

		/// <summary>
		/// Only the width and height come from the file header; unlike Unity's LoadImage, no pixels
		/// are decoded.
		/// </summary>
		public bool LoadImage(byte[] _data)
		{
			if (_data == null || _data.Length < 24)
				return false;
			if (_data[0] == 0x89 && _data[1] == 'P' && _data[2] == 'N' && _data[3] == 'G')
			{
				m_nWidth = BigEndian(_data, 16);
				m_nHeight = BigEndian(_data, 20);
				m_Png = _data;
				return true;
			}
			if (_data[0] == 0xFF && _data[1] == 0xD8)
			{
				// Walk the JPEG segments up to a start-of-frame marker.
				for (int i = 2; i + 9 < _data.Length && _data[i] == 0xFF; i += 2 + (_data[i + 2] << 8 | _data[i + 3]))
				{
					byte marker = _data[i + 1];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
					{
						m_nHeight = _data[i + 5] << 8 | _data[i + 6];
						m_nWidth = _data[i + 7] << 8 | _data[i + 8];
						m_Png = null;
						return true;
					}
				}
			}
			return false;
		}

		// The loaded PNG as it was, or a blank (transparent) PNG of the texture's size.
		public byte[] EncodeToPNG()
		{
			if (m_Png != null)
				return m_Png;
			// Unity would encode the texture's actual pixels; here a texture made with the
			// constructor or loaded from JPEG always comes out blank, and a zero size becomes 1.
			int width = Math.Max(m_nWidth, 1), height = Math.Max(m_nHeight, 1);
			MemoryStream raw = new MemoryStream();
			using (ZLibStream zlib = new ZLibStream(raw, CompressionLevel.Fastest, true))
			{
				byte[] row = new byte[1 + width * 4];
				for (int y = 0; y < height; y++)
					zlib.Write(row, 0, row.Length);
			}
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 }, 0, 8);
			byte[] header = new byte[13];
			WriteBigEndian(header, 0, width);
			WriteBigEndian(header, 4, height);
			header[8] = 8;
			header[9] = 6;
			WriteChunk(png, "IHDR", header);
			WriteChunk(png, "IDAT", raw.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		private static int BigEndian(byte[] _data, int _offset)
		{
			return _data[_offset] << 24 | _data[_offset + 1] << 16 | _data[_offset + 2] << 8 | _data[_offset + 3];
		}

		private static void WriteBigEndian(byte[] _data, int _offset, int _value)
		{
			_data[_offset] = (byte)(_value >> 24);
			_data[_offset + 1] = (byte)(_value >> 16);
			_data[_offset + 2] = (byte)(_value >> 8);
			_data[_offset + 3] = (byte)_value;
		}

		private static void WriteChunk(Stream _stream, string _type, byte[] _data)
		{
			byte[] chunk = new byte[12 + _data.Length];
			WriteBigEndian(chunk, 0, _data.Length);
			Encoding.ASCII.GetBytes(_type, 0, 4, chunk, 4);
			Array.Copy(_data, 0, chunk, 8, _data.Length);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < 8 + _data.Length; i++)
			{
				crc ^= chunk[i];
				for (int k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			WriteBigEndian(chunk, 8 + _data.Length, (int)~crc);
			_stream.Write(chunk, 0, chunk.Length);
		}
	}
}
