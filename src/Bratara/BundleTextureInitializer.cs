/*
 * In Awake, which also runs in edit mode, this sets the referenced UITexture from the Textures
 * bundle using path + name + ".png", for example "ui/" and "bg" give "ui/bg.png". It then destroys
 * its own component. m_sBundleName is not read.
 */
using UnityEngine;

namespace Bratara
{
	/// <summary>
	/// 번들 텍스쳐 이니셜라이저
	/// </summary>
	[ExecuteInEditMode]
	public sealed class BundleTextureInitializer : H5Object
	{
		[SerializeField]
		private UITexture		m_Texture		=	null;
		[SerializeField]
		private	string			m_sBundleName;
		[SerializeField]
		private	string			m_sTextureName;
		[SerializeField]
		private	string			m_sTexturePath;

		/// <summary>
		/// 초기화
		/// </summary>
		private void Awake()
		{
			if(m_Texture == null)
				return;

			m_Texture.mainTexture	=	ResourceManager.Instance.LoadBundleResource<Texture2D>(kBUNDLE_NAME.Textures.ToString(), m_sTexturePath + m_sTextureName + ".png");
			DisposeObject();
		}

		/// <summary>
		/// 객체해제
		/// </summary>
		public override void DisposeObject()
		{
			Destroy(CacheGameObject.GetComponent<BundleTextureInitializer>());
		}
	}
}
