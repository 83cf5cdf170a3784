/*
 * Pools instances of one Resources prefab under a holder transform. The constructor preloads a
 * count of inactive copies. Pop hands out the oldest copy, reset under a new parent, and loads one
 * more when the pool is empty; Push deactivates an object and returns it to the pool.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Bratara
{
	public sealed class PoolData
	{
		private string 	m_sPrefabPath;

		private Transform m_CacheTransform;

		private List<GameObject> m_ListObject = new List<GameObject> ();

		public PoolData (Transform _trans, string _path, int _count)
		{
			m_CacheTransform = _trans;
			m_sPrefabPath = _path;
			LoadResource (_path, _count);
		}

		private void LoadResource (string _path, int _count)
		{
			if (string.IsNullOrEmpty (_path))
			{
				return;
			}

			GameObject prefab = Resources.Load <GameObject> (_path);

			LoadResource (prefab, _count);

			prefab = null;
		}

		private void LoadResource (GameObject _prefab, int _count)
		{
			for (int i = 0; i < _count; i++)
			{
				GameObject obj = GameObject.Instantiate <GameObject> (_prefab, m_CacheTransform);
				obj.SetActive (false);
				m_ListObject.Add (obj);
			}
		}

		public void Push (GameObject _obj)
		{
			_obj.SetActive (false);
			_obj.transform.SetParent (m_CacheTransform);
			m_ListObject.Add (_obj);
		}

		public void Push (H5Object _obj)
		{
			Push (_obj.CacheGameObject);
		}

		public T Pop<T> (Transform _parent)
		{
			if (m_ListObject.Count == 0)
			{
				LoadResource (m_sPrefabPath, 1);
			}

			// Objects come out still inactive, so the caller must activate them. If the object has
			// no T, it is still removed from the pool and null is returned.
			GameObject obj = m_ListObject[0];
			m_ListObject.RemoveAt (0);

			//Transform
			Transform trans = obj.transform;
			trans.SetParent (_parent);
			trans.localPosition = Vector3.zero;
			trans.localScale = Vector3.one;
			trans.localRotation = Quaternion.Euler (Vector3.zero);

			return obj.GetComponent <T> ();
		}

		public void Clear ()
		{
			int max = m_ListObject.Count;
			for (int i = 0; i < max; i++)
			{
				GameObject obj = m_ListObject[i];
				GameObject.Destroy (obj);
			}

			m_ListObject.Clear ();
			// After Clear the list is null, so the pool can't be used again; objects already
			// handed out by Pop aren't destroyed.
			m_ListObject = null;
			m_sPrefabPath = string.Empty;
			m_CacheTransform = null;
		}
	}
}
