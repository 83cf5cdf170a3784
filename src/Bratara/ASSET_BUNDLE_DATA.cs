/*
 * Builds an ASSET_BUNDLE_DATA from JSON text in two passes: JsonUtility fills the plain fields,
 * then SimpleJSON reads the BUNDLE_SIZE object key by key, because JsonUtility does not fill
 * Dictionary fields.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Bratara
{
	/// <summary>
	/// 어셋번들 리스트
	/// </summary>
	public sealed class ASSET_BUNDLE_DATA
	{
		public	string							MANIFEST_NAME		=	null;
		public	string							HASH				=	null;
		public	Dictionary<string, double>		BUNDLE_SIZE			=	null;
		public	double							TOTAL_SIZE			=	0;

		/// <summary>
		/// 객체 파싱
		/// </summary>
		/// <param name="_json"></param>
		/// <returns></returns>
		public static ASSET_BUNDLE_DATA	ParseTo(string _json)
		{
			SimpleJSON.JSONNode m_Node	=	SimpleJSON.JSON.Parse(_json);
			var m_Data					=	JsonUtility.FromJson<ASSET_BUNDLE_DATA>(_json);
			// The dictionary is replaced outright, so anything JsonUtility left in this field is
			// discarded before the sizes are copied in.
			m_Data.BUNDLE_SIZE			=	new Dictionary<string, double>();

			SimpleJSON.JSONObject m_Obj =	m_Node["BUNDLE_SIZE"].AsObject;
			var e						=	m_Obj.Keys.GetEnumerator();
			while(e.MoveNext())
			{
				string m_sKey			=	e.Current.Value;
				double m_fValue			=	m_Obj[m_sKey].AsDouble;

				m_Data.BUNDLE_SIZE.Add(m_sKey, m_fValue);
			}
			return m_Data;
		}
	}
}
