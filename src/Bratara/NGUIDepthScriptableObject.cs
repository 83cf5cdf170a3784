/*
 * Serializable rows that pair a prefab reference with a depth, an explanation text and a folding
 * flag, stored as a list in an asset.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Bratara
{
	[System.Serializable]
	public sealed class NGUIDepthData
	{
		public Object m_Prefab;

		public int m_nDepth;

		public string m_sExplain;

		public bool m_bFolding;
	}

	public sealed class NGUIDepthScriptableObject : ScriptableObject
	{
		[SerializeField]
		private List<NGUIDepthData> m_List;
	}
}
