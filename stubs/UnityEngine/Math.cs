// Stand-in for Unity's math types: Vector2/3/4, Quaternion, Color, Rect, Mathf and Random.
using System;

namespace UnityEngine
{
	[Serializable]
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float _x, float _y)
		{
			x = _x;
			y = _y;
		}

		public static Vector2 zero
		{
			get { return new Vector2(0f, 0f); }
		}

		public static Vector2 operator *(Vector2 _a, float _d)
		{
			return new Vector2(_a.x * _d, _a.y * _d);
		}

		public static bool operator ==(Vector2 _a, Vector2 _b)
		{
			float dx = _a.x - _b.x, dy = _a.y - _b.y;
			return dx * dx + dy * dy < 9.99999944E-11f;
		}

		public static bool operator !=(Vector2 _a, Vector2 _b)
		{
			return !(_a == _b);
		}

		public static implicit operator Vector3(Vector2 _v)
		{
			return new Vector3(_v.x, _v.y, 0f);
		}

		public static implicit operator Vector2(Vector3 _v)
		{
			return new Vector2(_v.x, _v.y);
		}

		public override bool Equals(object _other)
		{
			return _other is Vector2 && x == ((Vector2)_other).x && y == ((Vector2)_other).y;
		}

		public override int GetHashCode()
		{
			return x.GetHashCode() ^ (y.GetHashCode() << 2);
		}

		public override string ToString()
		{
			return string.Format("({0:F1}, {1:F1})", x, y);
		}
	}

	[Serializable]
	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float _x, float _y, float _z)
		{
			x = _x;
			y = _y;
			z = _z;
		}

		public Vector3(float _x, float _y)
		{
			x = _x;
			y = _y;
			z = 0f;
		}

		public static Vector3 zero
		{
			get { return new Vector3(0f, 0f, 0f); }
		}

		public static Vector3 one
		{
			get { return new Vector3(1f, 1f, 1f); }
		}

		/// <summary>
		/// Internal here, while Unity's Vector3.Scale is public.
		/// </summary>
		internal static Vector3 Scale(Vector3 _a, Vector3 _b)
		{
			return new Vector3(_a.x * _b.x, _a.y * _b.y, _a.z * _b.z);
		}

		public static Vector3 operator +(Vector3 _a, Vector3 _b)
		{
			return new Vector3(_a.x + _b.x, _a.y + _b.y, _a.z + _b.z);
		}

		public static Vector3 operator -(Vector3 _a, Vector3 _b)
		{
			return new Vector3(_a.x - _b.x, _a.y - _b.y, _a.z - _b.z);
		}

		public static Vector3 operator *(Vector3 _a, float _d)
		{
			return new Vector3(_a.x * _d, _a.y * _d, _a.z * _d);
		}

		public static bool operator ==(Vector3 _a, Vector3 _b)
		{
			float dx = _a.x - _b.x, dy = _a.y - _b.y, dz = _a.z - _b.z;
			return dx * dx + dy * dy + dz * dz < 9.99999944E-11f;
		}

		public static bool operator !=(Vector3 _a, Vector3 _b)
		{
			return !(_a == _b);
		}

		public override bool Equals(object _other)
		{
			return _other is Vector3 && x == ((Vector3)_other).x && y == ((Vector3)_other).y && z == ((Vector3)_other).z;
		}

		public override int GetHashCode()
		{
			return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2);
		}

		public override string ToString()
		{
			return string.Format("({0:F1}, {1:F1}, {2:F1})", x, y, z);
		}
	}

	[Serializable]
	public struct Vector4
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Vector4(float _x, float _y, float _z, float _w)
		{
			x = _x;
			y = _y;
			z = _z;
			w = _w;
		}
	}

	[Serializable]
	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		/// <summary>
		/// Internal here, while Unity's four-float Quaternion constructor is public.
		/// </summary>
		internal Quaternion(float _x, float _y, float _z, float _w)
		{
			x = _x;
			y = _y;
			z = _z;
			w = _w;
		}

		public static Quaternion identity
		{
			get { return new Quaternion(0f, 0f, 0f, 1f); }
		}

		// Unity's order: z first, then x, then y.
		public static Quaternion Euler(float _x, float _y, float _z)
		{
			double hx = _x * Math.PI / 360.0, hy = _y * Math.PI / 360.0, hz = _z * Math.PI / 360.0;
			Quaternion qx = new Quaternion((float)Math.Sin(hx), 0f, 0f, (float)Math.Cos(hx));
			Quaternion qy = new Quaternion(0f, (float)Math.Sin(hy), 0f, (float)Math.Cos(hy));
			Quaternion qz = new Quaternion(0f, 0f, (float)Math.Sin(hz), (float)Math.Cos(hz));
			return qy * qx * qz;
		}

		public static Quaternion Euler(Vector3 _euler)
		{
			return Euler(_euler.x, _euler.y, _euler.z);
		}

		internal static Quaternion Inverse(Quaternion _q)
		{
			return new Quaternion(-_q.x, -_q.y, -_q.z, _q.w);
		}

		public static Quaternion operator *(Quaternion _a, Quaternion _b)
		{
			return new Quaternion(
				_a.w * _b.x + _a.x * _b.w + _a.y * _b.z - _a.z * _b.y,
				_a.w * _b.y + _a.y * _b.w + _a.z * _b.x - _a.x * _b.z,
				_a.w * _b.z + _a.z * _b.w + _a.x * _b.y - _a.y * _b.x,
				_a.w * _b.w - _a.x * _b.x - _a.y * _b.y - _a.z * _b.z);
		}

		public static Vector3 operator *(Quaternion _q, Vector3 _v)
		{
			// v + 2w(u x v) + 2u x (u x v), u = (x, y, z)
			float cx = _q.y * _v.z - _q.z * _v.y, cy = _q.z * _v.x - _q.x * _v.z, cz = _q.x * _v.y - _q.y * _v.x;
			float dx = _q.y * cz - _q.z * cy, dy = _q.z * cx - _q.x * cz, dz = _q.x * cy - _q.y * cx;
			return new Vector3(_v.x + 2f * (_q.w * cx + dx), _v.y + 2f * (_q.w * cy + dy), _v.z + 2f * (_q.w * cz + dz));
		}
	}

	[Serializable]
	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float _r, float _g, float _b, float _a)
		{
			r = _r;
			g = _g;
			b = _b;
			a = _a;
		}

		public static Color white
		{
			get { return new Color(1f, 1f, 1f, 1f); }
		}

		public static Color black
		{
			get { return new Color(0f, 0f, 0f, 1f); }
		}

		public static implicit operator Color(Vector4 _v)
		{
			return new Color(_v.x, _v.y, _v.z, _v.w);
		}

		public override string ToString()
		{
			return string.Format("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
		}
	}

	public struct Rect
	{
		public float x { get; set; }
		public float y { get; set; }
		public float width { get; set; }
		public float height { get; set; }

		public Rect(float _x, float _y, float _width, float _height)
		{
			x = _x;
			y = _y;
			width = _width;
			height = _height;
		}
	}

	public static class Mathf
	{
		public static float Abs(float _f)
		{
			return Math.Abs(_f);
		}

		public static float Lerp(float _a, float _b, float _t)
		{
			_t = _t < 0f ? 0f : (_t > 1f ? 1f : _t);
			return _a + (_b - _a) * _t;
		}

		public static float Round(float _f)
		{
			return (float)Math.Round(_f);
		}

		public static int Max(int _a, int _b)
		{
			return _a > _b ? _a : _b;
		}

		public static float Max(float _a, float _b)
		{
			return _a > _b ? _a : _b;
		}

		public static float Min(float _a, float _b)
		{
			return _a < _b ? _a : _b;
		}

		public static float Clamp01(float _value)
		{
			return _value < 0f ? 0f : (_value > 1f ? 1f : _value);
		}
	}

	public static class Random
	{
		private static readonly System.Random s_Random = new System.Random();

		// The maximum is exclusive for ints and inclusive for floats, as in Unity.
		public static int Range(int _min, int _max)
		{
			return _max <= _min ? _min : s_Random.Next(_min, _max);
		}

		public static float Range(float _min, float _max)
		{
			return _min + (float)s_Random.NextDouble() * (_max - _min);
		}
	}
}
