using UnityEngine;

namespace Bratara
{
	/// <summary>
	/// 로컬 번들 파일 데이터
	/// </summary>
	public sealed class LOCAL_BUNDLE_DATA
	{
		/// <summary>
		/// Name and hash together identify one cached bundle version.
		/// </summary>
		public LOCAL_BUNDLE_DATA(string _name, Hash128 _hash)
		{
			NAME		=	_name;
			HASH		=	_hash;
		}

		public	string		NAME		=	string.Empty;
		public	Hash128		HASH		=	new Hash128();
	}
}
