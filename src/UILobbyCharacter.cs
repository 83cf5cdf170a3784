/*
 * Draws the player's character in the lobby from the clothes and accessory codes held by
 * DataManager, blinks its eyes at random intervals, and shows a share button for the equipped
 * clothes. Other screens drive it through Notify. UpdateClothes redraws the sprites.
 * EnableSharedButton and DisableSharedButton set m_bCheckSharedButton, which decides whether a
 * later clothes change re-checks the button. Initialization draws the current outfit once and
 * starts with the button hidden, and Update counts down to each blink.
 */
using System;
using System.Text;
using UnityEngine;
using Bratara;

/// <summary>
/// UILobbyCharacter.
/// </summary>
public sealed class UILobbyCharacter : H5Layer
{
#region member methods	

	/// <summary>
	/// Notify<see cref="UILobbyCharacter.kNOTIFY"/>.
	/// </summary>
	public enum kNOTIFY
	{
		UpdateClothes,
		EnableSharedButton,
		DisableSharedButton,
	}

	/// <summary>
	/// Updates the eye animation time.
	/// </summary>
	private void UpdateEyeAnimationTime()
	{
		// Random.Range with floats can return either bound, so with the default values the next
		// blink comes 3 to 10 seconds later.
		m_fEyeAnimationPlayTime	= UnityEngine.Random.Range(kEYE_ANIMATION_INTERVAL_MIN, kEYE_ANIMATION_INTERVAL_MAX);
	}

	/// <summary>
	/// Updates the clothes.
	/// </summary>
	private void UpdateClothes()
	{
		var eEquipClothesCode	= SingletonObject<DataManager>.Instance.EquipClothesCode;
		// The sprite name is the clothes code as a string, so an unchanged outfit skips the resize
		// and reposition below.
		if(m_SpriteOfClothes.spriteName.Equals(eEquipClothesCode.ToString())
		== true){
			return;
		}
		
		m_SpriteOfClothes.spriteName	= eEquipClothesCode.ToString();
		m_SpriteOfClothes.MakePixelPerfect();
		// MakePixelPerfect sets the size from the sprite, and CharacterConstants then gives the
		// position for that code.
		m_SpriteOfClothes.cachedTransform.localPosition	= m_CharacterConstants.GetMyClothesPos(eEquipClothesCode);
	}

	/// <summary>
	/// Updates the acc.
	/// </summary>
	private void UpdateAcc()
	{
		var eEquipAccCode	= SingletonObject<DataManager>.Instance.EquipAccCode;

		// Code 0 means no accessory, and it hides both accessory sprites.
		if(eEquipAccCode	!= 0){
			m_SpriteOfMainAcc.enabled		= true;
			m_SpriteOfMainAcc.spriteName	= eEquipAccCode.ToString();
			m_SpriteOfMainAcc.MakePixelPerfect();
			m_SpriteOfMainAcc.cachedTransform.localPosition	= m_CharacterConstants.GetMainAccPos(eEquipAccCode);

			// The optional second part is named after the main code with "_1" appended, so code
			// 2005 looks for "2005_1". It is looked up in the main sprite's atlas, and when the
			// atlas has no such sprite the sub sprite is hidden.
			var eSubAccCode		= eEquipAccCode + "_1";
			var eSpriteOfSubAcc	= m_SpriteOfMainAcc.atlas.GetSprite(eSubAccCode);
			if(eSpriteOfSubAcc != null){
				m_SpriteOfSubAcc.enabled		= true;
				m_SpriteOfSubAcc.spriteName	= eSubAccCode;
				m_SpriteOfSubAcc.MakePixelPerfect();
				m_SpriteOfSubAcc.cachedTransform.localPosition	= m_CharacterConstants.GetSubAccPos(eEquipAccCode);
			}
			else{
				m_SpriteOfSubAcc.enabled	= false;
			}
		}
		else{
			m_SpriteOfMainAcc.enabled		= false;
			m_SpriteOfSubAcc.enabled		= false;
		}
	}

	/// <summary>
	/// Updates the state of the shared button.
	/// </summary>
	/// <param name="_active">If set to <c>true</c> active.</param>
	private void UpdateSharedButton(bool _active)
	{
		// The button is hidden first, so each early return below leaves it hidden.
		m_RootOfShared.SetActive(false);

		if(SingletonObject<DataManager>.Instance.IsReviewiOS() == true){
			return;
		}

		// The button is shown only when enabling, no script is playing, some clothes are equipped
		// and those clothes have not been shared yet.
		if(_active == true
		&& SingletonGameObject<ScriptManager>.Instance.IsPlay() == false
		&& SingletonObject<DataManager>.Instance.EquipClothesCode != 0){
			if(SingletonObject<DataManager>.Instance.HasSharedClothes(SingletonObject<DataManager>.Instance.EquipClothesCode) == true){
				return;
			}

			m_RootOfShared.SetActive(true);
		}
	}

	/// <summary>
	/// Raises the button shared event.
	/// </summary>
	public void OnBtnShared()
	{
		ShareWithTwitter();
	}

	/// <summary>
	/// Shares to Facebook
	/// </summary>
	private void ShareWithFacebook()
	{
	}

	/// <summary>
	/// Shares to Twitter
	/// </summary>
	private void ShareWithTwitter()
	{
		SingletonGameObject<GameManager>.Instance.Show<UINetworkProgress>();

		SingletonObject<TwitterManager>.Instance.TweetForClothes(SingletonObject<DataManager>.Instance.EquipClothesCode, (_success)=>
		{
			SingletonGameObject<GameManager>.Instance.Hide<UINetworkProgress>();
			// A successful tweet hides the button, and a failed one leaves it shown.
			m_RootOfShared.SetActive(_success == false);
		});
	}

	/// <summary>
	/// Gets the texture of popup.
	/// </summary>
	/// <returns>The texture of popup.</returns>
	private Texture2D GetShareTexture()
	{
		StringBuilder eBuider	= new StringBuilder();
		eBuider.Append(Constants.kBUNDLE_TEXTURE_ILLUSTRATION);
		eBuider.Append("Clothes_");
		eBuider.Append(SingletonObject<DataManager>.Instance.EquipClothesCode);

		return SingletonGameObject<ResourceManager>.Instance.LoadBundleResource<Texture2D>(kBUNDLE_NAME.Textures, eBuider + ".png");
	}

	/// <summary>
	/// Gets the share message.
	/// </summary>
	/// <returns>The share message.</returns>
	private string GetShareMessage()
	{
		int nText	= 0;
		// Only codes 1000 to 1002 have a text id here. Any other code leaves nText at 0 for
		// GetText.
		switch(SingletonObject<DataManager>.Instance.EquipClothesCode){
		case 1000:
			nText	= 600267;
			break;
		
		case 1001:
			nText	= 600268;
			break;
		
		case 1002:
			nText	= 600269;
			break;
		}
		return SingletonGameObject<TextManager>.Instance.GetText(nText);
	}
#endregion
#region member variables

	[SerializeField]
	private Animation				m_AnimationOfEye			= null;
	[SerializeField]
	private CharacterConstants		m_CharacterConstants			= null;
	[SerializeField]
	private UISprite				m_SpriteOfClothes			= null;
	[SerializeField]
	private UISprite				m_SpriteOfMainAcc			= null;
	[SerializeField]
	private UISprite				m_SpriteOfSubAcc			= null;
	[SerializeField]
	private GameObject				m_RootOfShared				= null;

	[SerializeField]
	private float					kEYE_ANIMATION_INTERVAL_MIN	= 3.0f;
	[SerializeField]
	private float					kEYE_ANIMATION_INTERVAL_MAX	= 10.0f;

    /// <summary>
    /// Seconds left before the next blink. It starts at 0, so the first Update plays the eye
    /// animation at once.
    /// </summary>
    private float					m_fEyeAnimationPlayTime;

	/// <summary>
	/// EnableSharedButton sets this flag and DisableSharedButton clears it. While it is set, each
	/// UpdateClothes notification re-checks the share button for the new outfit.
	/// </summary>
	private bool					m_bCheckSharedButton;
#endregion
#region framework

	/// <summary>
	/// Raises the disable event.
	/// </summary>
	public override void DisposeObject()
	{
	}
	
	/// <summary>
	/// Initialization H5Layer.
	/// </summary>
	public override void Initialization()
	{
		base.Initialization();
		TopCheckable = false;
		
		m_RootOfShared.SetActive(false);
		
		UpdateClothes();
		UpdateAcc();
	}

	// ===========================================================
	// Event
	// ===========================================================


	/// <summary>
	/// Notify the specified _value.
	/// </summary>
	/// <param name="_value">Value.</param>
	public override void Notify(Enum _value)
	{
		switch(ExtensionManager.Parse<kNOTIFY>(_value)){
		case kNOTIFY.UpdateClothes:
			UpdateClothes();
			UpdateAcc();

			if(m_bCheckSharedButton == true){
				UpdateSharedButton(true);
			}
			break;

		case kNOTIFY.EnableSharedButton:
			m_bCheckSharedButton	= true;
			UpdateSharedButton(true);
			break;

		case kNOTIFY.DisableSharedButton:
			m_bCheckSharedButton	= false;
			UpdateSharedButton(false);
			break;
		}
	}


	/// <summary>
	/// Update this instance.
	/// </summary>
	private void Update()
	{
		m_fEyeAnimationPlayTime	-= Time.deltaTime;
		if(m_fEyeAnimationPlayTime > 0.0f){
			return;
		}
		
		m_AnimationOfEye.Play();
		UpdateEyeAnimationTime();
	}
#endregion
}
