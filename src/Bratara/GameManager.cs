/*
 * Keeps one live H5Object per type and routes lifecycle calls, notifications and show/hide to it.
 * Push loads a prefab from Resources, parents it under the given transform or the UI root, then
 * registers and initialises its H5Object; Pop and Clear dispose and destroy. Among active H5Layer
 * instances, the greatest Depth decides which one gets Escape and which counts as top. It also
 * fixes frame rate and sleep, computes an aspect ratio against a design size, and keeps a tick
 * across focus loss.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Bratara
{
	public sealed class GameManager : SingletonGameObject<GameManager>
	{
		/// <summary>
		/// Keys are typeof(T).ToString(), so lookups match the exact generic type given, not its
		/// base or derived types.
		/// </summary>
		private Dictionary<string, H5Object> m_Dic = new Dictionary<string, H5Object> ();
		private Transform m_TransUIRoot;
		/// <summary>
		/// Set while Clear runs, so Push and Pop called from a DisposeObject return without
		/// touching m_Dic during its enumeration.
		/// </summary>
		private bool m_bCleaning;
		private float m_fTick;
		private float m_fPauseTime;

		public Vector2 Ratio { get; set; }

		public Vector2 DeviceScreenSize { get; set; }

		public Vector2 GameScreenSize { get; set; }

		private GameManager ()
		{
		}

		//ApplicationFocus
		private event System.Action<bool> m_EventOfApplicationFocus;

		public override void DisposeObject ()
		{
			m_EventOfApplicationFocus = null;
		}

		public override void Initialization ()
		{
			Application.targetFrameRate = 60;
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
		}

		private void OnApplicationFocus (bool hasFocus)
		{
			if (!hasFocus)
			{
				// Stores the offset between real time and the tick: a tick of 10 at real time 100
				// stores 90, so regaining focus at real time 130 sets the tick to 40. A zero
				// offset counts as no recorded pause.
				m_fPauseTime = Time.realtimeSinceStartup - m_fTick;
			}
			else if (m_fPauseTime != 0.0f)
			{
				// Goes on from the tick at the loss of focus by the real time spent out of focus, so
				// a pause counts as real time whether or not frames ran meanwhile.
				m_fTick = Time.realtimeSinceStartup - m_fPauseTime;
			}

			if (m_EventOfApplicationFocus == null)
			{
				return;
			}

			m_EventOfApplicationFocus (hasFocus);
		}

		private void Update ()
		{
			m_fTick += Time.deltaTime;

			// Escape goes only to the active H5Layer that has EscapeEvent set and the greatest
			// Depth. A layer of equal depth doesn't replace the one already picked, and nothing
			// happens when no layer qualifies.
			if (!Input.GetKeyDown (KeyCode.Escape))
			{
				return;
			}

			H5Layer topLayer = null;

			foreach (KeyValuePair<string, H5Object> pair in m_Dic)
			{
				H5Layer panel = pair.Value as H5Layer;
				if (panel == null)
				{
					continue;
				}

				if (!panel.CacheGameObject.activeSelf)
				{
					continue;
				}

				if (!panel.EscapeEvent)
				{
					continue;
				}

				if (topLayer == null || topLayer.Depth < panel.Depth)
				{
					topLayer = panel;
				}
			}

			if (topLayer == null)
			{
				return;
			}

			topLayer.OnEscapeEvent ();
		}

		public void AddApplicationFocusEvent (System.Action<bool> _callback)
		{
			m_EventOfApplicationFocus += _callback;
		}

		public void RemoveApplicationFocusEvent (System.Action<bool> _callback)
		{
			m_EventOfApplicationFocus -= _callback;
		}

		public void SetUIRootTag (string _tag)
		{
			GameObject canvas = GameObject.FindWithTag (_tag);
			if (canvas == null)
			{
				return;
			}
			m_TransUIRoot = canvas.transform;
		}

		public void SetDefaultScreenSize (float _width, float _height)
		{
			DeviceScreenSize = new Vector2 (Screen.width, Screen.height);
			GameScreenSize = new Vector2 (_width, _height);

			// Dividing the integer screen size by a float gives a float ratio. For 2400x1080
			// against 1280x720, width gives 1.875 and height gives 1.5, so Ratio becomes (1.25,
			// 1). The axis with spare room gets the excess, and the other stays 1.
			float ratioWidth = Screen.width / _width;
			float ratioHeight = Screen.height / _height;

			if (ratioWidth > ratioHeight)
			{
				Ratio = new Vector2 (ratioWidth / ratioHeight, 1);
			}
			else
			{
				Ratio = new Vector2 (1, ratioHeight / ratioWidth);
			}
		}

		public void Push<T> (string _prefabPath, Transform _parent = null)
			where T : H5Object
		{
			if (m_bCleaning)
			{
				return;
			}

			// A second Push for a registered type returns before loading anything, so only one
			// instance per type exists.
			string typeName = typeof (T).ToString ();

			if (m_Dic.ContainsKey (typeName))
			{
				return;
			}

			Object loadObject = Resources.Load (_prefabPath);

			// With no parent given, the instance goes under the root found by SetUIRootTag. The
			// component registered is the first H5Object on the prefab root, stored under T's
			// name.
			GameObject prefab = Instantiate (loadObject, _parent == null ? m_TransUIRoot : _parent) as GameObject;
			
			if (prefab == null)
			{
				return;
			}

			H5Object component = prefab.GetComponent<H5Object> ();
			if (component == null)
			{
				return;
			}

			m_Dic.Add (typeName, component);
			component.Initialization ();
		}

		public void Pop<T> ()
			where T : H5Object
		{
			if (m_bCleaning)
			{
				return;
			}

			string typeName = typeof (T).ToString ();

			H5Object component;
			if (!m_Dic.TryGetValue (typeName, out component))
			{
				return;
			}

			component.DisposeObject ();

			m_Dic.Remove (typeName);

			Destroy (component.CacheGameObject);
		}

		public void Init<T> ()
			where T : H5Object
		{
			string typeName = typeof (T).ToString ();

			H5Object component;
			if (m_Dic.TryGetValue (typeName, out component))
			{
				component.Initialization ();
			}
		}

		public void NotifyAll (System.Enum _notify)
		{
			foreach (KeyValuePair<string, H5Object> pair in m_Dic)
			{
				pair.Value.Notify (_notify);
			}
		}

		public void Notify<T> (System.Enum _notify)
			where T : H5Object
		{
			string typeName = typeof (T).ToString ();

			H5Object component;
			if (m_Dic.TryGetValue (typeName, out component))
			{
				component.Notify (_notify);
			}
		}

		public void Show<T> ()
			where T : H5Object
		{
			string typeName = typeof (T).ToString ();

			H5Object component;
			if (m_Dic.TryGetValue (typeName, out component))
			{
				component.Show ();
			}
		}

		public void Hide<T> ()
			where T : H5Object
		{
			string typeName = typeof (T).ToString ();

			H5Object component;
			if (m_Dic.TryGetValue (typeName, out component))
			{
				component.Hide ();
			}
		}

		public void RefreshPanel<T> ()
			where T : H5Object
		{
			string typeName = typeof (T).ToString ();

			H5Object component;
			if (m_Dic.TryGetValue (typeName, out component))
			{
				H5Layer layer = component as H5Layer;
				if (layer == null)
				{
					return;
				}

				layer.RefreshPanel ();
			}
		}

		public bool HasKey<T> ()
			where T : H5Object
		{
			string typeName = typeof (T).ToString ();

			return m_Dic.ContainsKey (typeName);
		}

		public bool TryGetObject<T> (out T _t)
			where T : H5Object
		{
			string typeName = typeof (T).ToString ();

			H5Object component;
			if (m_Dic.TryGetValue (typeName, out component))
			{
				// Returns the first T component on the registered object's GameObject, which can
				// be null even when this method returns true.
				_t = component.GetComponent<T> ();
				return true;
			}

			_t = null;
			return false;
		}

		public T GetObject<T> ()
			where T : H5Object
		{
			string typeName = typeof (T).ToString ();

			H5Object component;
			if (m_Dic.TryGetValue (typeName, out component))
			{
				return component.GetComponent<T> ();
			}

			return null;
		}

		public Transform GetUIRoot ()
		{
			return m_TransUIRoot;
		}

		public IEnumerator Clear (System.Action _callback)
		{
			// Waits one frame before tearing down, so the caller's current frame finishes first.
			yield return null;

			m_bCleaning = true;

			foreach (KeyValuePair<string, H5Object> pair in m_Dic)
			{
				H5Object obj = pair.Value;
				if (obj == null)
				{
					continue;
				}

				obj.DisposeObject ();

				Destroy (obj.CacheGameObject);
			}

			m_Dic.Clear ();

			m_bCleaning = false;

			_callback ();
		}

		public bool IsTop<T> ()
			where T : H5Object
		{
			H5Layer layer = GetTopLayer ();

			if (layer == null)
			{
				return false;
			}

			System.Type type = typeof (T);

			// The top layer's exact type must equal T; a subclass of T doesn't count.
			if (type.Equals (layer.GetType ()))
			{
				return true;
			}

			return false;
		}

		public bool IsActive<T> ()
			where T : H5Object
		{
			System.Type type = typeof (T);

			foreach (KeyValuePair<string, H5Object> pair in m_Dic)
			{
				H5Layer layer = pair.Value as H5Layer;
				if (layer == null)
				{
					continue;
				}

				if (!type.Equals (layer.GetType ()))
				{
					continue;
				}

				// Only the first layer whose type is exactly T is checked, and its own activeSelf
				// is returned rather than its state in the hierarchy.
				return layer.CacheGameObject.activeSelf;
			}

			return false;
		}

		public H5Layer GetTopLayer ()
		{
			H5Layer topLayer = null;

			foreach (KeyValuePair<string, H5Object> pair in m_Dic)
			{
				H5Layer panel = pair.Value as H5Layer;
				if (panel == null)
				{
					continue;
				}

				if (!panel.CacheGameObject.activeSelf)
				{
					continue;
				}

				// Layers are TopCheckable from H5Layer.Initialization unless turned off later.
				// Inactive layers are skipped, and the deepest remaining one is returned, or null
				// if none remain.
				if (!panel.TopCheckable)
				{
					continue;
				}

				if (topLayer == null || topLayer.Depth < panel.Depth)
				{
					topLayer = panel;
				}
			}

			return topLayer;
		}

		public void ClearTick ()
		{
			m_fTick = 0;
		}

		public float GetTick ()
		{
			return m_fTick;
		}
	}
}
