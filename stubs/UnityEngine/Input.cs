// Stand-in for Unity's Time, Input, Screen, Camera, Physics and colliders: the host's touches, keys and device orientation, fixed 60 fps time.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Time
	{
		internal const float	kDeltaTime	=	1f / 60f;
		internal static double	s_dTime;

		public static float deltaTime
		{
			// Always 1/60 of a second here, while Unity's deltaTime is the measured length of the
			// last frame.
			get { return kDeltaTime; }
		}

		public static float time
		{
			get { return (float)s_dTime; }
		}

		public static float realtimeSinceStartup
		{
			// Equals the simulated Time.time here and advances only by frames, while Unity gives
			// real elapsed time that timeScale does not affect.
			get { return (float)s_dTime; }
		}
	}

	public enum KeyCode
	{
		None = 0,
		Escape = 27,
		LeftArrow = 276,
	}

	public enum DeviceOrientation
	{
		Unknown = 0,
		Portrait = 1,
		PortraitUpsideDown = 2,
		LandscapeLeft = 3,
		LandscapeRight = 4,
		FaceUp = 5,
		FaceDown = 6,
	}

	public static class Input
	{
		private static readonly HashSet<KeyCode>	s_Keys		=	new HashSet<KeyCode>();
		private static bool							s_bHeld;
		private static bool							s_bDown;
		private static bool							s_bUp;
		private static Vector3						s_vPosition;
		internal static GameObject					s_TapTarget;
		internal static DeviceOrientation			s_Orientation	=	DeviceOrientation.Portrait;

		// The button is down on the frame it is pressed, held until it is released, up on that
		// frame; a press sets the object that the ray hits.
		internal static void BeginFrame(HashSet<KeyCode> _keys, bool _held, GameObject _target, Vector3 _position)
		{
			s_Keys.UnionWith(_keys);
			s_bDown = _held && !s_bHeld;
			s_bUp = !_held && s_bHeld;
			s_bHeld = _held;
			s_vPosition = _position;
			if (s_bDown)
				s_TapTarget = _target;
		}

		internal static void EndFrame()
		{
			s_Keys.Clear();
			s_bDown = false;
			s_bUp = false;
		}

		internal static void Clear()
		{
			EndFrame();
			s_bHeld = false;
			s_vPosition = Vector3.zero;
			s_TapTarget = null;
			s_Orientation = DeviceOrientation.Portrait;
		}

		public static bool GetKeyDown(KeyCode _key)
		{
			return s_Keys.Contains(_key);
		}

		public static bool GetKey(KeyCode _key)
		{
			// Behaves like GetKeyDown here: true only on the frame of the press, while Unity's
			// GetKey stays true for as long as the key is held.
			return s_Keys.Contains(_key);
		}

		public static bool GetMouseButtonDown(int _button)
		{
			return _button == 0 && s_bDown;
		}

		public static bool GetMouseButton(int _button)
		{
			return _button == 0 && s_bHeld;
		}

		public static bool GetMouseButtonUp(int _button)
		{
			return _button == 0 && s_bUp;
		}

		public static Vector3 mousePosition
		{
			get { return s_vPosition; }
		}

		public static DeviceOrientation deviceOrientation
		{
			get { return s_Orientation; }
		}
	}

	public static class Screen
	{
		/// <summary>
		/// The size is fixed at 720 by 1280 here, while Unity gives the real screen size.
		/// </summary>
		public static int width
		{
			get { return 720; }
		}

		public static int height
		{
			get { return 1280; }
		}

		public static int sleepTimeout { get; set; }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public struct Ray
	{
		private Vector3 m_vOrigin;
		private Vector3 m_vDirection;

		internal Ray(Vector3 _origin, Vector3 _direction)
		{
			m_vOrigin = _origin;
			m_vDirection = _direction;
		}
	}

	public struct RaycastHit
	{
		private Collider m_Collider;

		internal RaycastHit(Collider _collider)
		{
			m_Collider = _collider;
		}

		public Collider collider
		{
			get { return m_Collider; }
		}
	}

	// The ray always goes through the object of the last tap: it hits that object's collider
	// while the object is active and the collider enabled.
	public static class Physics
	{
		public static bool Raycast(Ray _ray, out RaycastHit _hit, float _maxDistance)
		{
			RaycastHit[] hits = RaycastAll(_ray, _maxDistance);
			_hit = hits.Length > 0 ? hits[0] : default(RaycastHit);
			return hits.Length > 0;
		}

		public static RaycastHit[] RaycastAll(Ray _ray, float _maxDistance)
		{
			GameObject target = Input.s_TapTarget;
			if (target == null || !target.m_bLive)
				return new RaycastHit[0];
			Collider collider = target.GetComponent<Collider>();
			if (collider == null || !collider.enabled)
				return new RaycastHit[0];
			return new[] { new RaycastHit(collider) };
		}
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
	}

	public class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 1f;

		public Ray ScreenPointToRay(Vector3 _position)
		{
			return new Ray(_position, new Vector3(0f, 0f, 1f));
		}
	}
}
