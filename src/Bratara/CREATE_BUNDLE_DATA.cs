using UnityEngine;

namespace Bratara
{
	/// <summary>
	/// 번들파일 생성시 참조하는 데이터
	/// </summary>
	[System.Serializable]
	public sealed class CREATE_BUNDLE_DATA
	{
		/// <summary>
		/// Chooses whether a bundle is named after the object's directory or after its file.
		/// </summary>
		public enum	kBUNDLE_NAME_TYPE
		{
			DirectoryName	=	0,		//디렉토리 이름
			FileName					//파일 이름
		};

		public UnityEngine.Object				m_Object				=	null;
		public	kBUNDLE_NAME_TYPE				m_BundleNameType		=	kBUNDLE_NAME_TYPE.DirectoryName;
	}
}
