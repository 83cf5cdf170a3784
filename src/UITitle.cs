/*
 * Runs the title screen. All buttons and character sprites start hidden, and the screen then
 * reacts to notifications about client validation and login. ValidClient signs in with the saved
 * login type, or shows the login buttons when auto login is off. A successful login shows the
 * coupon button and the characters whose ending was reached, and then goes through the notice
 * screen, or straight to ExitNotice in the iOS review state. Only after ExitNotice is the start
 * button active. A tap then loads the in-game resources and opens either the lobby or the
 * prologue.
 */
using System;
using UnityEngine;
using Bratara;

public sealed class UITitle : H5Layer
{
    public enum kNOTIFY
    {
        LoginSuccess,
        LoginFailur,
        StartToGame,
        SignOut,
        ExitNotice,
        ValidClient,
    }

    [SerializeField] private AssetBundleConstants m_BundleConstants = null;
    [SerializeField] private GameObject m_RootOfButtons = null;
    [SerializeField] private GameObject m_RootOfFacebook = null;
    [SerializeField] private GameObject m_RootOfCouponButton = null;
    [SerializeField] private GameObject m_BtnThirdPartyLogin = null;
    [SerializeField] private GameObject m_BtnGuestLogin = null;
    [SerializeField] private GameObject m_BtnStartGame = null;
    /// <summary>
    /// Indexed in the same order as the kCHAR_CODE enum values, so the array needs at least as many
    /// entries as that enum.
    /// </summary>
    [SerializeField] private UISprite[] m_SpriteOfCharacter = null;

    private Camera m_Camera = null;
    private int m_nDownloadBundleVersion = 0;
    private int m_nLoadBundleCount = 0;
    private int m_nCurrentLoadBundleIndex = 0;

    public override void DisposeObject()
    {
    }

    public override void Initialization()
    {
        base.Initialization();

        EscapeEvent = true;
        SingletonGameObject<SoundManager>.Instance.PlayBGM("TITLE", false);

        // This camera is used in Update to find touched objects.
        m_Camera = SingletonObject<UtilManager>.Instance.FindObject<Camera>(kTAG.MainCamera.ToString());
        // Also run by SignOut, which resets the screen to its fully hidden state.
        m_RootOfButtons.SetActive(false);
        m_RootOfCouponButton.SetActive(false);
        m_BtnStartGame.SetActive(false);
        m_BtnThirdPartyLogin.SetActive(false);
        m_BtnGuestLogin.SetActive(false);
        m_RootOfFacebook.SetActive(false);

        for (int i = 0, max = m_SpriteOfCharacter.Length; i < max; ++i)
            m_SpriteOfCharacter[i].enabled = false;
    }

    public override void OnEscapeEvent()
    {
        UIPopup popup = SingletonGameObject<GameManager>.Instance.GetObject<UIPopup>();
        popup.UpdateUI(600222);
        // Confirming closes the application.
        popup.UpdateConfirmBtn(true, () => { SingletonObject<UtilManager>.Instance.KillApp(); }, 600001);
        popup.UpdateCancelBtn(true, null, 600002);
        popup.Show();
    }

    public override void Notify(Enum _value)
    {
        switch (_value.Parse<kNOTIFY>())
        {
            case kNOTIFY.LoginSuccess: this.UpdateLoginState(); break;
            case kNOTIFY.LoginFailur: this.UpdateLoginFailurState(); break;
            case kNOTIFY.StartToGame: this.OnBtnStart(); break;
            case kNOTIFY.SignOut: Initialization(); break;
            case kNOTIFY.ExitNotice: this.UpdateExitNotice(); break;
            case kNOTIFY.ValidClient: this.CheckAutoLogin(); break;
        }
    }

    private void Update()
    {
        // A release of mouse button 0 starts the game only when the start button is showing, the
        // title is the top layer and the touch hits an object tagged InputTouchObject.
        if (Input.GetMouseButtonUp(0))
        {
            if (!m_BtnStartGame.activeSelf)
                return;

            if (!SingletonGameObject<GameManager>.Instance.IsTop<UITitle>())
                return;

            GameObject touchObject = SingletonObject<UtilManager>.Instance.GetTouchObject(m_Camera, kTAG.InputTouchObject.ToString());
            if (touchObject == null)
                return;

            this.OnBtnStart();
        }
    }

    private void UpdateLoginState()
    {
        m_BtnThirdPartyLogin.SetActive(false);
        m_BtnGuestLogin.SetActive(false);
        m_RootOfFacebook.SetActive(false);
        m_RootOfCouponButton.SetActive(true);

        // The iOS review state skips the notice screen and reveals the start button at once.
        if(SingletonObject<DataManager>.Instance.IsReviewiOS())
        {
            Notify(kNOTIFY.ExitNotice);
        }
        else
        { 
            // Otherwise the start button stays hidden until an ExitNotice notification arrives.
            SingletonGameObject<GameManager>.Instance.Push<UINotice>(Constants.kPREFAB_UI_NOTICE);
        }

        this.UpdateEndingCharacter();
    }

    private void UpdateLoginFailurState()
    {
        m_RootOfButtons.SetActive(true);
        m_RootOfCouponButton.SetActive(false);
        m_BtnThirdPartyLogin.SetActive(true);
        m_BtnGuestLogin.SetActive(true);

        m_RootOfFacebook.SetActive(false);
    }

    private void UpdateEndingCharacter()
    {
        // Enum position i selects m_SpriteOfCharacter[i], and the sprite is named after the
        // numeric value, so value 3 uses sprite "3". Characters without a reached ending keep the
        // sprite disabled by Initialization.
        Array types = Enum.GetValues(typeof(kCHAR_CODE));
        for (int i = 0, max = types.Length; i < max; ++i)
        {
            int typeValue = (int)types.GetValue(i);
            int endingIndex = SingletonGameObject<ScriptManager>.Instance.GetEndingIndex(typeValue, ScriptManager.kEPISODE_TYPE.Ending);

            if (!SingletonObject<DataManager>.Instance.HasAnEnding(endingIndex))
                continue;

            UISprite sprite = m_SpriteOfCharacter[i];
            sprite.atlas = SingletonGameObject<ResourceManager>.Instance.LoadUIAtlas(kBUNDLE_NAME.Atlas.ToString(), "TitleCharacter");
            sprite.spriteName = typeValue.ToString();
            sprite.enabled = true;
        }
    }

    private void UpdateExitNotice()
    {
        m_BtnStartGame.SetActive(true);
        m_RootOfButtons.SetActive(true);
    }

    public void OnBtnCoupone()
    {
        SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_01);
        SingletonGameObject<GameManager>.Instance.Push<UICoupon>(Constants.kPREFAB_UI_COUPON);
    }

    public void OnBtnLangauge()
    {
        SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_01);
        SingletonGameObject<GameManager>.Instance.Push<UILanguage>(Constants.kPREFAB_UI_LANGUAGE);
    }

    public void OnBtnConfig()
    {
        SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_01);
        SingletonGameObject<GameManager>.Instance.Push<UIConfig>(Constants.kPREFAB_UI_CONFIG);
    }

    public void OnBtnFacebookLogin()
    {
        SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_01);
        SingletonObject<NetworkManager>.Instance.ReqSignIn(kLOGIN_TYPE.Facebook);
    }

    public void OnBtnThirdPartyLogin()
    {
        SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_01);
        SingletonObject<NetworkManager>.Instance.ReqSignIn(kLOGIN_TYPE.Google);
    }

    public void OnBtnGuestLogin()
    {
        SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_01);
        SingletonGameObject<GameManager>.Instance.Push<UIGuestLoginPopup>(Constants.kPREFAB_UI_GUEST_LOGIN_POPUP);
        // The guest login popup is pushed and then shown explicitly.
        SingletonGameObject<GameManager>.Instance.Show<UIGuestLoginPopup>();
    }

    public void OnBtnStart()
    {
        // Hiding the button right away makes Update ignore further taps while resources load.
        m_BtnStartGame.SetActive(false);
        Initialization initialization = SingletonObject<UtilManager>.Instance.FindObject<Initialization>(kTAG.Initialization.ToString());
        initialization.LoadInGameResources(() =>
        {
            SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_01);
            SingletonGameObject<GameManager>.Instance.Pop<UITitle>();

            // The lobby opens unless the next episode is the prologue and the true ending has not
            // been reached; in that case the prologue episode starts.
            if (SingletonObject<DataManager>.Instance.GetNextEpisodeIndex() != Constants.kPROL_INDEX || SingletonObject<DataManager>.Instance.GetGameData().TRUE_ENDING == 1)
            {
                SingletonGameObject<GameManager>.Instance.Show<UILobby>();
                SingletonGameObject<GameManager>.Instance.Show<UIAsset>();
            }
            else
            {
                SingletonGameObject<ScriptManager>.Instance.PrepareEpisode(Constants.kPROL_INDEX);
                SingletonGameObject<ScriptManager>.Instance.StartEpisode();
            }
        });
    }

    private void CheckAutoLogin()
    {
        // Bundle data and the script manager are set up before any sign-in attempt.
        SingletonObject<DataManager>.Instance.InitializationBundle();
        SingletonGameObject<ScriptManager>.Instance.Initialization();

        CONFIG_DATA configData = SingletonObject<DataManager>.Instance.GetConfigData();
        // The stored LOGIN_TYPE is parsed into kLOGIN_TYPE for the automatic sign-in.
        if (configData.AUTO_LOGIN)
            SingletonObject<NetworkManager>.Instance.ReqSignIn(configData.LOGIN_TYPE.Parse<kLOGIN_TYPE>());
        else
            UpdateLoginFailurState();
    }
}
