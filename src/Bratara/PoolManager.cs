namespace Bratara
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;


	/// <summary>
	/// One PoolData per pooled type, all kept under the object with the root tag.
	/// </summary>
	public sealed class PoolManager : SingletonGameObject<PoolManager>
	{
		private Transform m_Holder;
		private Dictionary<Type, PoolData> m_DicPool = new Dictionary<Type, PoolData>();

		private PoolManager(){}

		public override void DisposeObject()
		{
			Clear();
		}

		public void Initialization(string _rootTag)
		{
			GameObject root = GameObject.FindWithTag(_rootTag);
			if (root == null)
				return;

			m_Holder = root.transform;
		}

		/// <summary>
		/// A second Create for the same type is ignored.
		/// </summary>
		public void Create<T>(string _prefabPath, int _count) where T : H5Object
		{
			Type type = typeof(T);
			if (m_DicPool.ContainsKey(type))
				return;

			m_DicPool.Add(type, new PoolData(m_Holder, _prefabPath, _count));
		}

		public T Pop<T>() where T : H5Object
		{
			return Pop<T>(m_Holder);
		}

		/// <summary>
		/// The object is not activated; the caller's Show or UpdateUI does that.
		/// </summary>
		public T Pop<T>(Transform _parent) where T : H5Object
		{
			return m_DicPool[typeof(T)].Pop<T>(_parent);
		}

		/// <summary>
		/// With no pool for T (after Clear) the object is destroyed.
		/// </summary>
		public void Push<T>(GameObject _obj) where T : H5Object
		{
			PoolData pool;
			if (m_DicPool.TryGetValue(typeof(T), out pool))
				pool.Push(_obj);
			else
				Destroy(_obj);
		}

		public void Clear()
		{
			foreach (PoolData pool in m_DicPool.Values)
				pool.Clear();

			m_DicPool.Clear();
		}
	}
}
