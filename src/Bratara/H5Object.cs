/*
 * Base MonoBehaviour for objects that GameManager manages. It caches its GameObject and Transform
 * and offers overridable init, dispose, show, hide and notify hooks. It also has helpers to
 * reparent with a reset local transform and to set the Unity layer.
 */
using UnityEngine;

namespace Bratara
{
	public abstract class H5Object : MonoBehaviour
	{
		private GameObject 	m_CacheGameObject;
		private Transform 	m_CacheTransform;

		public Transform CacheTransform
		{
			get
			{
				if (m_CacheTransform == null)
				{
					m_CacheTransform = transform;
				}
				return m_CacheTransform;
			}
		}

		public GameObject CacheGameObject
		{
			get
			{
				if (m_CacheGameObject == null)
				{
					m_CacheGameObject = gameObject;
				}
				return m_CacheGameObject;
			}
		}

		public abstract void DisposeObject ();

		protected H5Object ()
		{
		}

		public virtual void Initialization ()
		{
		}

		public virtual void Show ()
		{
			CacheGameObject.SetActive (true);
		}

		public virtual void Hide ()
		{
			CacheGameObject.SetActive (false);
		}

		public virtual void Notify (System.Enum _value)
		{
		}

		public void SetParent (Transform _parent, bool _init = true)
		{
			// Reparents while keeping the world position; with _init, the local position, rotation
			// and scale are then reset to identity under the new parent.
			CacheTransform.SetParent (_parent);

			if (_init)
			{
				CacheTransform.localPosition = Vector3.zero;
				CacheTransform.localRotation = Quaternion.Euler (Vector3.zero);
				CacheTransform.localScale = Vector3.one;
			}
		}

		public void SetParent (string _tag, bool _init = true)
		{
			// A null or empty tag, or a tag with no object in the scene, leaves the parent
			// unchanged.
			if (string.IsNullOrEmpty (_tag))
			{
				return;
			}

			GameObject parent = GameObject.FindWithTag (_tag);
			if (parent == null)
			{
				return;
			}

			SetParent (parent.transform, _init);
		}

		protected void SetTag (string _tagName)
		{
			CacheGameObject.tag = _tagName;
		}

		public void SetLayer (string _layerName, bool _includeChild = true)
		{
			int index = LayerMask.NameToLayer (_layerName);
			// If the root already has this layer, children are left as they are, even when their
			// layers differ.
			if (CacheGameObject.layer == index)
			{
				return;
			}

			if (_includeChild)
			{
				// Includes the root and inactive children, so every object in the hierarchy gets
				// the layer.
				Transform[] tran = CacheGameObject.GetComponentsInChildren<Transform> (true);
				for (int i = 0, max = tran.Length; i < max; i++)
				{
					tran[i].gameObject.layer = index;
				}
			}
			else
			{
				CacheGameObject.layer = index;
			}
		}

		public void SetLayer (int _layerIndex, bool _includeChild = true)
		{
			if (CacheGameObject.layer == _layerIndex)
			{
				return;
			}

			SetLayer (LayerMask.LayerToName (_layerIndex), _includeChild);
		}
	}
}
