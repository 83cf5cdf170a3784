/*
 * In Awake, which also runs in edit mode, this assigns an atlas from the Atlas bundle and the
 * configured sprite name to the referenced UISprite. It then destroys its own component so the
 * setup happens once. m_sBundleName is not read.
 */
using UnityEngine;

namespace Bratara
{
	/// <summary>
	/// 번들스프라이트의 이니셜라이저
	/// </summary>
	[ExecuteInEditMode]
	public sealed class BundleSpriteInitializer : H5Object
	{
		[SerializeField]
		private	UISprite		m_Sprite	=	null;
		[SerializeField]
		private string			m_sBundleName;
		[SerializeField]
		private	string			m_sAtlasName;
		[SerializeField]
		private	string			m_sSpriteName;

		/// <summary>
		/// 초기화
		/// </summary>
		private void Awake()
		{
			if(m_Sprite == null)
				return;

			m_Sprite.atlas			=	ResourceManager.Instance.LoadUIAtlas(kBUNDLE_NAME.Atlas.ToString(), m_sAtlasName);
			m_Sprite.spriteName		=	m_sSpriteName;
			DisposeObject();
		}

		/// <summary>
		/// 객체해제
		/// </summary>
		public override void DisposeObject()
		{
			Destroy(CacheGameObject.GetComponent<BundleSpriteInitializer>());
		}
	}
}
