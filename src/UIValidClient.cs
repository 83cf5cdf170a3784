using System;
using UnityEngine;
using UnityEngine.Video;
using Bratara;

public sealed class UIValidClient : H5Layer
{
    public enum kNOTIFY
    {
        Reconfirm,
    }

    [SerializeField] private AssetBundleConstants m_AssetBundleConstans = null;
    [SerializeField] private GameObject m_RootOfProgress = null;
    [SerializeField] private UISprite m_SpriteProgressBar = null;
    [SerializeField] private UILabel m_LabelOfDesc = null;
    [SerializeField] private UILabel m_LabelOfProgress = null;
    [SerializeField] private UILabel m_LabelOfCount = null;
    [SerializeField] private VideoPlayer m_IntroPlayer = null;
    [SerializeField] private Animation m_AniOfProgressFadeOut = null;

    private Int32 m_nCurProgressIndex;
    private Int32 m_nMaxProgressIndex;
    private Boolean m_bDownloadProgress;
    private Single m_CurrentPer;

    private Int32 m_nCheckReviewBundleCount;
    private Boolean m_bReConfirm;

    public override void DisposeObject()
    {
        if (true == m_bDownloadProgress)
            SingletonGameObject<GameManager>.Instance.Show<UITitle>();

        SingletonGameObject<GameManager>.Instance.Show<UITitle>();
        SingletonGameObject<GameManager>.Instance.Notify<UITitle>(UITitle.kNOTIFY.ValidClient);
        SingletonGameObject<GameManager>.Instance.Notify<UINetworkProgress>(UINetworkProgress.kNOTIFY.ConnectDownloadProgress);
        SingletonGameObject<GameManager>.Instance.Hide<UINetworkProgress>();
    }

    public override void Initialization()
    {
        base.Initialization();

        m_RootOfProgress.SetActive(false);
        m_bReConfirm = false;
        m_LabelOfCount.text = String.Empty;
        m_LabelOfProgress.text = String.Empty;

        m_IntroPlayer.targetCamera = SingletonObject<UtilManager>.Instance.FindObject<Camera>(kTAG.MainCamera.ToString());
        m_IntroPlayer.enabled = false;

        SingletonGameObject<GameManager>.Instance.Notify<UINetworkProgress>(UINetworkProgress.kNOTIFY.ConnectDownloadProgress);
        SingletonObject<NetworkManager>.Instance.ReqGetServerTime(
            () =>
            {
                ReqGetServerData();
            });
    }

    public override void Notify(Enum _value)
    {
        kNOTIFY notify = _value.Parse<kNOTIFY>();
        switch (notify)
        {
            case kNOTIFY.Reconfirm:
                {
                    m_bReConfirm = true;
                    CheckNextStep();
                }
                break;
        }
    }

    // 프로그레스 업데이트.
    private void UpdateProgress(Single _per)
    {
        m_SpriteProgressBar.fillAmount = _per;

        Single per = Mathf.Round(_per * 100.0f);
        if (m_CurrentPer != per)
        {
            m_CurrentPer = per;

            Int32 key = m_bDownloadProgress ? 910003 : 910004;
            m_LabelOfDesc.text = SingletonGameObject<TextManager>.Instance.GetText(key);
            m_LabelOfProgress.text = m_CurrentPer.ToString() + "%";
        }

        if (_per >= 1.0f)
            CheckNextStep();
    }

    // 프로그레스 카운트 업데이트.
    private void UpdateProgressCount()
    {
        m_LabelOfCount.text = String.Format("( {0} / {1} )", m_nCurProgressIndex, m_nMaxProgressIndex);
    }

    // 단계 확인.
    private void CheckNextStep()
    {
        if (++m_nCurProgressIndex > m_nMaxProgressIndex)
        {
            if (true == m_bDownloadProgress || true == m_bReConfirm)
            {
                m_bReConfirm = false;

                SingletonGameObject<H5BundleManager>.Instance.DisposeObject();
                CLIENT_CHECK_DATA data = SingletonObject<DataManager>.Instance.ServerData.PLATFORM_DATA;
                CheckValidBundle(data);
            }
            else if (null != m_IntroPlayer &&
                     true == m_IntroPlayer.enabled &&
                     true == m_IntroPlayer.isPlaying)
            {
                m_AniOfProgressFadeOut.Play();
            }
            else
            {
                SingletonGameObject<GameManager>.Instance.Pop<UIValidClient>();
            }
            return;
        }

        Int32 key = (true == m_bDownloadProgress) ? 900034 : 900035;
        m_LabelOfProgress.text = SingletonGameObject<TextManager>.Instance.GetTextFormat(key, "0");
        UpdateProgressCount();
    }

    // 서버 데이터 얻기.
    private void ReqGetServerData()
    {
        SingletonObject<NetworkManager>.Instance.ReqGetServerData(
            () =>
            {
                CLIENT_CHECK_DATA data = SingletonObject<DataManager>.Instance.ServerData.PLATFORM_DATA;
                if (false == CheckValidServer(data.CHECK_SERVER))
                    return;

                if (false == CheckValidClient(data))
                    return;

                if (false == m_AssetBundleConstans.UseBundle)
                {
                    SingletonGameObject<GameManager>.Instance.Pop<UIValidClient>();
                    return;
                }

                CheckValidBundle(data);
            });
    }

    // 서버 점검 유효 체크.
    private Boolean CheckValidServer(SERVER_CHECK_DATA _data)
    {
        if (0x00 == _data.TYPE)
            return true;

        Single tick = SingletonGameObject<GameManager>.Instance.GetTick();
        Int64 serverTime = SingletonObject<NetworkManager>.Instance.ServerTime;
        if (false == SingletonObject<UtilManager>.Instance.IsValidTime(_data.STDT, serverTime, tick, _data.EDDT))
            return true;

        // 서버 점검.
        String serverTextFormat = SingletonGameObject<TextManager>.Instance.GetText(_data.TYPE);
        DateTime stdt = SingletonObject<UtilManager>.Instance.ParseToLocalTime(_data.STDT);
        DateTime eddt = SingletonObject<UtilManager>.Instance.ParseToLocalTime(_data.EDDT);
        serverTextFormat = String.Format(serverTextFormat, stdt.ToString(_data.FORMAT), eddt.ToString(_data.FORMAT));

        UIPopup popup = SingletonGameObject<GameManager>.Instance.GetObject<UIPopup>();
        popup.UpdateUI(serverTextFormat);
        popup.UpdateConfirmBtn(true, SingletonObject<UtilManager>.Instance.KillApp, Constants.kTEXT_CONFIRM);
        popup.Show();

        return false;
    }

    // 클라이언트 버전이 체크.
    private Boolean CheckValidClient(CLIENT_CHECK_DATA _data)
    {
        if (false == SingletonObject<DataManager>.Instance.IsNeedDownloadApp())
            return true;

        Int32 essentialVersion = _data.ESSENTIAL_VERSION;
        String url = _data.URL;

        // 최신 버전으로 업데이트 해주세요.
        String updateClientText = SingletonGameObject<TextManager>.Instance.GetText(600246);

        UIPopup popup = SingletonGameObject<GameManager>.Instance.GetObject<UIPopup>();
        popup.UpdateUI(updateClientText);
        popup.UpdateConfirmBtn(true, delegate ()
        {
            Application.OpenURL(url);
        }, Constants.kTEXT_CONFIRM);
        popup.Show();
        return false;
    }

    // 리소스 유효 체크.
    private void CheckValidBundle(CLIENT_CHECK_DATA _data)
    {
        SingletonGameObject<GameManager>.Instance.Notify<UINetworkProgress>(UINetworkProgress.kNOTIFY.DisconnectDownloadProgress);
        Int32 bundleVersion = GetBundleVersion(_data);
        if (true == SingletonObject<DataManager>.Instance.IsReviewiOS())
        {
            LoadLocalBundle(bundleVersion);
        }
        else
        {
            LoadServerBundle(bundleVersion);
        }
    }

    // 로컬 리소스로 로드.
    private void LoadLocalBundle(Int32 _bundleVersion)
    {
        SingletonGameObject<H5LocalBundleManager>.Instance.Initialization(_bundleVersion);
        SingletonGameObject<H5LocalBundleManager>.Instance.LoadBundleData("BundleData.json", delegate (H5LocalBundleManager.kRESULT_TYPE _result)
        {
            if (_result == H5LocalBundleManager.kRESULT_TYPE.Error)
            {
                ReqGetServerData();
                return;
            }

            // 성공시 다운로드 번들데이터 확인.
            if (_result == H5LocalBundleManager.kRESULT_TYPE.None)
            {
                m_bDownloadProgress = false;
                m_nCurProgressIndex = 1;
                m_nMaxProgressIndex = SingletonGameObject<H5LocalBundleManager>.Instance.GetLoadCount();

                UpdateProgress(0.0f);
                UpdateProgressCount();
                SingletonGameObject<H5LocalBundleManager>.Instance.ReqBundleLoad(UpdateProgress);
            }
            else
            {
                SingletonGameObject<GameManager>.Instance.Show<UINetworkProgress>();
                m_nCheckReviewBundleCount = 0x04;
                SingletonGameObject<H5LocalBundleManager>.Instance.ReqBundleDownload(kBUNDLE_NAME.Scripts, CheckReviewBundleCount);
                SingletonGameObject<H5LocalBundleManager>.Instance.ReqBundleDownload(kBUNDLE_NAME.Atlas, CheckReviewBundleCount);
                SingletonGameObject<H5LocalBundleManager>.Instance.ReqBundleDownload(kBUNDLE_NAME.Sound, CheckReviewBundleCount);
                SingletonGameObject<H5LocalBundleManager>.Instance.ReqBundleDownload(kBUNDLE_NAME.Textures, CheckReviewBundleCount);
            }
        });
    }

    private void LoadServerBundle(Int32 _bundleVersion)
    {
        CONFIG_DATA configData = SingletonObject<DataManager>.Instance.GetConfigData();
        if (_bundleVersion != configData.BUNDLE_VERSION)
        {
            SingletonGameObject<H5BundleManager>.Instance.ClearCache(configData.BUNDLE_VERSION);
            configData.BUNDLE_VERSION = _bundleVersion;
            SingletonObject<DataManager>.Instance.SaveConfigData();
        }

        String versionPath = String.Empty;
#if UNITY_EDITOR || UNITY_ANDROID
        versionPath = String.Format("Android/{0}/", _bundleVersion);
#elif UNITY_IOS
            versionPath = String.Format("iOS/{0}/", _bundleVersion);
#endif

        SingletonGameObject<H5BundleManager>.Instance.InitAmazonS3("https://bundles.example/", versionPath, _bundleVersion);
        SingletonGameObject<H5BundleManager>.Instance.ReqBundleDataWithAmazonS3("BundleData.json", delegate (H5BundleManager.kRESULT_TYPE _result)
        {
            if (_result == H5BundleManager.kRESULT_TYPE.Error)
            {
                ReqGetServerData();
                return;
            }

            // 성공시 다운로드 번들데이터 확인.
            if (_result == H5BundleManager.kRESULT_TYPE.None)
            {
                m_RootOfProgress.SetActive(true);
                m_bDownloadProgress = false;
                m_nCurProgressIndex = 1;
                m_nMaxProgressIndex = SingletonGameObject<H5BundleManager>.Instance.GetLoadPacketCount();

                UpdateProgress(0.0f);
                UpdateProgressCount();
                SingletonGameObject<H5BundleManager>.Instance.ReqBundleLoad(UpdateProgress);
            }
            else
            {
                String size = SingletonGameObject<H5BundleManager>.Instance.GetDownloadSizeToString();
                String desc = SingletonGameObject<TextManager>.Instance.GetTextFormat(600021, size);

                UIPopup popup = SingletonGameObject<GameManager>.Instance.GetObject<UIPopup>();
                popup.UpdateUI(desc);
                popup.UpdateCancelBtn(true, SingletonObject<UtilManager>.Instance.KillApp, Constants.kTEXT_CANCEL);
                popup.UpdateConfirmBtn(true, DownloadBundle, Constants.kTEXT_CONFIRM);
                popup.Show();
            }
        });
    }

    // 다운로드 번들 처리.
    private void DownloadBundle()
    {
        SingletonGameObject<GameManager>.Instance.Hide<UITitle>();
        m_IntroPlayer.enabled = true;
        m_RootOfProgress.SetActive(true);
        m_bDownloadProgress = true;
        m_nCurProgressIndex = 1;
        m_nMaxProgressIndex = SingletonGameObject<H5BundleManager>.Instance.GetDownloadPacketCount();

        UpdateProgress(0.0f);
        UpdateProgressCount();
        SingletonGameObject<H5BundleManager>.Instance.ReqBundleDownload(UpdateProgress);
    }

    // 번들버전 가져오기.
    private Int32 GetBundleVersion(CLIENT_CHECK_DATA _data)
    {
        VERSION_DATA finder = _data.VERSION.Find((VERSION_DATA foundData) => 
        {
            return (foundData.VERSION_CODE == Constants.kVERSION_CODE); 
        });

        if (finder == null)
            return 0x00;

        return finder.BUNDLE_VERSION;
    }

    // 리뷰 리소스 확인.
    private void CheckReviewBundleCount()
    {
        --m_nCheckReviewBundleCount;

        if (0x00 != m_nCheckReviewBundleCount)
            return;

        if (0x00 != SingletonGameObject<H5LocalBundleManager>.Instance.GetLoadCount())
        {
            m_bDownloadProgress = false;
            m_nCurProgressIndex = 1;
            m_nMaxProgressIndex = SingletonGameObject<H5LocalBundleManager>.Instance.GetLoadCount();

            UpdateProgress(0.0f);
            UpdateProgressCount();
            SingletonGameObject<H5LocalBundleManager>.Instance.ReqBundleLoad(UpdateProgress);
        }
        else
        {
            SingletonGameObject<GameManager>.Instance.Pop<UIValidClient>();
        }
    }

    public void OnBtnSkip()
    {
        SingletonGameObject<GameManager>.Instance.Pop<UIValidClient>();
    }
}
