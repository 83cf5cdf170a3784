/*
 * Login popup offering sign-in either through Google or as a guest, with each button playing a
 * touch sound before its network request. Initialization dresses the character and face sprites
 * from the Cha_101 atlas and sets EscapeEvent. OnEscapeEvent plays a sound and pops this layer.
 */
using UnityEngine;

using Bratara;

///==============================
///<summary>
///guest login popup
///</summary>
///==============================
[DisallowMultipleComponent]
public sealed class UIGuestLoginPopup : H5Layer
{
    #region inspector

    [SerializeField] UISprite m_SpriteOfChar;
    [SerializeField] UISprite m_SpriteOfFace;

    #endregion

    #region H5Object
    public override void DisposeObject()
    {
        
    }    
    #endregion

    #region H5Layer
    public override void Initialization()
    {      
        base.Initialization();

        // Both sprites share one atlas, so it is loaded once and assigned to each before their
        // sprite names are set.
        UIAtlas atlas = SingletonGameObject<ResourceManager>.Instance.LoadUIAtlas(kBUNDLE_NAME.Atlas.ToString(), "Cha_101");
        m_SpriteOfChar.atlas = atlas;
        m_SpriteOfChar.spriteName = "1";

        m_SpriteOfFace.atlas = atlas;
        m_SpriteOfFace.spriteName = "Sad";

        EscapeEvent = true;
    }

    public override void OnEscapeEvent()
    {
        SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_02);

        SingletonGameObject<GameManager>.Instance.Pop<UIGuestLoginPopup>();
    }
    #endregion

    #region event
    public void OnBtnThirdPartyLogin()
    {
        SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_01);
        SingletonObject<NetworkManager>.Instance.ReqSignIn(kLOGIN_TYPE.Google);
    }

    public void OnBtnGuestLogin()
    {
        SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_01);
        SingletonObject<NetworkManager>.Instance.ReqSignIn(kLOGIN_TYPE.Guest);
    }    
    #endregion
}
