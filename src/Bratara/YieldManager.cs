/*
 * Caches one WaitForSeconds per exact float duration so coroutines reuse instances instead of
 * allocating a new one per wait; Clear drops every entry, and later calls create fresh ones.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Bratara
{
	public sealed class YieldManager : SingletonObject<YieldManager>
	{
		private Dictionary<float, WaitForSeconds> m_YieldDic = new Dictionary<float, WaitForSeconds>();

        public YieldManager()
        {

        }

		public WaitForSeconds GetYield(float _time)
		{
            WaitForSeconds wfs;
			if (false == m_YieldDic.TryGetValue(_time, out wfs))
			{
				wfs = new WaitForSeconds(_time);
				m_YieldDic.Add(_time, wfs);
			}

			return wfs;
        }

        public void Clear()
        {
            m_YieldDic.Clear();
		}
	}
}
