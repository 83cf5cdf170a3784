/*
 * Settings screen layer. Initialization copies the stored config (vibration, push, BGM and effect
 * volumes, auto-login) into the sliders, toggles and labels. The UI callbacks then write changes
 * back into the same config object returned by DataManager. The volume and vibration handlers only
 * change that in-memory config, which SaveConfigData persists when the layer is disposed; the push
 * handler saves at once. Reset and sign-out both ask for confirmation through the shared UIPopup
 * and end by restarting the game through the Initialization object.
 */
using System;
using Bratara;
using UnityEngine;
using Random_ = UnityEngine.Random;

public sealed class UIConfig : H5Layer
{
    [SerializeField]
    private UISlider m_SliderBGM;
    [SerializeField]
    private UISlider m_SliderEffect;
    [SerializeField]
    private UIToggle m_ToggleVibrateOn;
    [SerializeField]
    private UIToggle m_ToggleVibrateOff;
    [SerializeField]
    private UIToggle m_TogglePush;
    [SerializeField]
    private UILabel m_LabelOfPushState;
    [SerializeField]
    private GameObject m_RootOfSignOutButton;
    [SerializeField]
    private GameObject m_RootOfRestorePurchase;
    [SerializeField]
    private GameObject m_RootOfReset;

    /// <summary>
    /// Saving once on close is what persists the volume and vibration changes, because their
    /// handlers below only edit the in-memory config.
    /// </summary>
    public override void DisposeObject()
    {
        // 사운드 및 푸쉬 정보 저장.
        SingletonObject<DataManager>.Instance.SaveConfigData();
	}

    public override void Initialization()
    {
        base.Initialization();

        EscapeEvent = true;

        var configData = SingletonObject<DataManager>.Instance.GetConfigData();

        // 진동.
        m_ToggleVibrateOn.value = configData.VIBRATE;
        // The two vibration toggles are set as complements, so one of them is on and the other
        // off.
        m_ToggleVibrateOff.value = !configData.VIBRATE;

        // 푸시.
        m_TogglePush.value = configData.PUSH;
        // The label uses text id 600262 when push is on and 600261 when it is off; OnBtnPushOnOff
        // repeats the same choice after a change.
        m_LabelOfPushState.text = SingletonGameObject<TextManager>.Instance.GetText(configData.PUSH ? 600262 : 600261);
        

        // Sound.
        m_SliderBGM.value = configData.VOLUME_BGM;
        m_SliderEffect.value = configData.VOLUME_EFFECT;

        // Sign-out is offered only when auto-login is on, and the restore-purchase root is hidden
        // every time the layer opens.
        m_RootOfSignOutButton.SetActive(configData.AUTO_LOGIN);
        m_RootOfRestorePurchase.SetActive(false);

        // Reset is shown only when GameManager.HasKey<UITitle>() returns false.
        m_RootOfReset.SetActive(!SingletonGameObject<GameManager>.Instance.HasKey<UITitle>());
    }

    public override void OnEscapeEvent()
    {
        SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_02);
        SingletonGameObject<GameManager>.Instance.Pop<UIConfig>();
	}

    public void OnBtnReset()
    {
        // 스타트 화면으로 이동해서 데이터 리셋하면 됨.
        OnEscapeEvent();

        var uiPopup = SingletonGameObject<GameManager>.Instance.GetObject<UIPopup>();
        uiPopup.UpdateUI(600255);
        uiPopup.UpdateCancelBtn(true, null, 600002);
        uiPopup.UpdateConfirmBtn(true, () =>
        {
            // 완료된 데이터 삭제.
            SingletonObject<NetworkManager>.Instance.ReqFinishedEnding(0, 0, null, () =>
            {
                SingletonObject<DataManager>.Instance.GetGameData().GIFTS.Clear();
                var initialization = SingletonObject<UtilManager>.Instance.FindObject<Initialization>(kTAG.Initialization.ToString());
                initialization.RestartGame();
            });
        }, 600001);
        uiPopup.Show();
    }

    public void OnBtnRestorePurchase()
    {
        // 복원 하기.
        SingletonGameObject<IAPManager>.Instance.SetRestoreCallback((_productID) => 
        {
            SingletonObject<DataManager>.Instance.RestoreProduct(_productID);
        });
        SingletonGameObject<IAPManager>.Instance.RestoreTransaction();
    }

    public void OnBtnPushOnOff(bool _on)
    {
        // On or Off는 true값이 들어옴..
        SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.ChoiceConfirm);
        var configData = SingletonObject<DataManager>.Instance.GetConfigData();
        // The _on argument is not read: each call flips the stored PUSH flag and saves
        // immediately, and the label below shows the new value.
        configData.PUSH = !configData.PUSH;
        SingletonObject<DataManager>.Instance.SaveConfigData();

        m_LabelOfPushState.text = SingletonGameObject<TextManager>.Instance.GetText(configData.PUSH ? 600262 : 600261);
    }

    public void OnBtnVibrateOnOff(bool _on)
    {
        SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.ChoiceConfirm);
        var configData = SingletonObject<DataManager>.Instance.GetConfigData();
        // Returns early when the stored flag already equals _on. Otherwise it flips the flag and
        // applies it through UtilManager, and saving is left to DisposeObject.
        if (configData.VIBRATE == _on)
            return;

        configData.VIBRATE = !configData.VIBRATE;
        SingletonObject<UtilManager>.Instance.SetActiveVibrate(configData.VIBRATE);
    }

    public void OnChangeBGMVolume()
    {
        var configData = SingletonObject<DataManager>.Instance.GetConfigData();
        // Does nothing when the slider already matches the stored volume. Otherwise it stores and
        // applies the new value, and DisposeObject saves it.
        if (configData.VOLUME_BGM == m_SliderBGM.value)
            return;

        configData.VOLUME_BGM = m_SliderBGM.value;
        SingletonGameObject<SoundManager>.Instance.SetBGMVolume(configData.VOLUME_BGM);
    }

    public void OnChangeEffectVolume()
    {
        var configData = SingletonObject<DataManager>.Instance.GetConfigData();
        // Same pattern as the BGM slider: compare, store, apply, and leave saving to
        // DisposeObject.
        if (configData.VOLUME_EFFECT == m_SliderEffect.value)
            return;

        configData.VOLUME_EFFECT = m_SliderEffect.value;
        SingletonGameObject<SoundManager>.Instance.SetEffectVolume(configData.VOLUME_EFFECT);
    }

    public void OnBtnMail()
    {
        SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_01);

        var name = SingletonGameObject<TextManager>.Instance.GetText(600081);
        var version = SingletonGameObject<TextManager>.Instance.GetText(600082);
        var body = SingletonGameObject<TextManager>.Instance.GetText(600263);
        var configData = SingletonObject<DataManager>.Instance.GetConfigData();
        // LOGIN_TYPE is parsed to kLOGIN_TYPE, so the mail carries the enum member's name.
        string loginType = configData.LOGIN_TYPE.Parse<kLOGIN_TYPE>().ToString();
        // The mail text comes from ids 600081, 600082 and 600263, together with the Firebase UUID,
        // the login type and the bundle version from the config.
        SingletonObject<UtilManager>.Instance.SendToMail(name, version, body,
            SingletonGameObject<FirebaseManager>.Instance.GetUUID(), loginType, configData.BUNDLE_VERSION);
	}

	public void OnBtnFAQ()
	{
        SingletonObject<AnalyticsManager>.Instance.LogEvent(kANALYTICS.CallFAQ);
        // Logs the FAQ analytics event before opening the FAQ address stored in the server data.
        Application.OpenURL(SingletonObject<DataManager>.Instance.ServerData.FAQ);
	}
	
    public void OnBtnSignOut()
    {
        var uiPopup = SingletonGameObject<GameManager>.Instance.GetObject<UIPopup>();
        uiPopup.UpdateUI(910008);
        uiPopup.UpdateCancelBtn(true, null, 600002);
        uiPopup.UpdateConfirmBtn(true, () => {
            // 로그아웃 처리.
            // AutoLogin Off처리.
            SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_01);
            // Confirmed sign-out turns off value-change notifications, sets all three login-state
            // flags to false and signs out of Firebase, all before the restart.
            SingletonObject<NetworkManager>.Instance.AddValueChangedNotify(false);
            SingletonObject<DataManager>.Instance.SetLoginState(false, false, false);
            SingletonGameObject<FirebaseManager>.Instance.SignOut();

            // 화면 그냥 리로드.
            var initialization = SingletonObject<UtilManager>.Instance.FindObject<Initialization>(kTAG.Initialization.ToString());
            initialization.RestartGame();
        }, 600001);
        uiPopup.Show();
    }
}
