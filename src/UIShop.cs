/*
 * Builds the shop screen: shop entries are read once from a bundled JSON script, and the two tabs
 * are filled with pooled slots for the entries that pass the purchase and social-reward checks.
 * LoadShopData must run before UpdateSlot, because UpdateSlot only filters m_ListShopData, and
 * m_Tab records which tab the grid now shows. Other screens reach the shop through Notify: tab
 * requests rebuild the grid and show the layer, and the two social notifications only arm a
 * one-time focus listener. That listener claims the reward when the app regains focus and then
 * rebuilds the grid without that entry. A rewarded ad button grants rubies through the server and
 * refreshes the daily ad label.
 */
using UnityEngine;
using System.Collections.Generic;
using Bratara;
using UnityEngine.Purchasing;
using SimpleJSON;

public sealed class UIShop : H5Layer
{
    /// <summary>
    /// Received through Notify. The tab values and RefreshProduct rebuild the grid and show the
    /// shop, while FacebookLike and TwitterFollow only register a focus listener.
    /// </summary>
    public enum kNOTIFY
    {
        ShowItemTab,
        ShowRubyTab,
        RefreshProduct,
        FacebookLike,
        TwitterFollow,
    }

    /// <summary>
    /// UpdateSlot casts these values to int and compares them with SHOP_DATA.TAB, so the data must
    /// use Empty = 0, ItemAndPackacge = 1 and Ruby = 2.
    /// </summary>
    public enum kTAB
    {
        Empty,
        ItemAndPackacge,
        Ruby,
    }

    [SerializeField] private UIScrollView m_ScrollView = null;
    [SerializeField] private UIGrid m_Grid = null;
    [SerializeField] private UISprite m_SpriteOfInactiveBtnBG = null;
    [SerializeField] private UILabel m_LabelOfViewAd = null;
    [SerializeField] private GameObject m_RootOfAds = null;

    /// <summary>
    /// Holds only active entries whose IOS_ID is empty, sorted by SORT_ORDER. It is filled once in
    /// Initialization and cleared in DisposeObject.
    /// </summary>
    private List<SHOP_DATA> m_ListShopData = new List<SHOP_DATA>();
    /// <summary>
    /// Slots now parented under m_Grid. DisposeSlot hands each one back to the pool before a
    /// rebuild.
    /// </summary>
    private List<UIShopSlot> m_ListShopSlot = new List<UIShopSlot>();
    /// <summary>
    /// Starts as Empty, so the first tab request never matches it and always builds the grid.
    /// </summary>
    private kTAB m_Tab = kTAB.Empty;

    public override void DisposeObject()
    {
        this.DisposeSlot();
        m_ListShopData.Clear();
    }

    public override void Initialization()
    {
        base.Initialization();

        EscapeEvent = true;
        // The layer is prepared while hidden. The grid stays empty until a ShowItemTab,
        // ShowRubyTab or button press calls UpdateSlot.
        m_RootOfAds.SetActive(true);
        this.LoadShopData();
        this.UpdateLimitedAdCount();
        base.Hide();
    }

    public override void OnEscapeEvent()
    {
        SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_02);
        Hide();
    }

    public override void Show()
    {
        base.Show();
        this.UpdateLimitedAdCount();
    }

    public override void Hide()
    {
        SingletonGameObject<GameManager>.Instance.Notify<UIAsset>(UIAsset.kNOTIFY.RestoreDepth);
        base.Hide();
        SingletonGameObject<GameManager>.Instance.Notify<UILobby>(UILobby.kNOTIFY.UpdateParticleSystem);

        // The bottom banner comes back after closing only while the script manager reports play
        // and ads have not been removed.
        if (SingletonGameObject<ScriptManager>.Instance.IsPlay() && !SingletonObject<DataManager>.Instance.IsRemoveAd())
            SingletonGameObject<AdmobManager>.Instance.ShowBanner(kAD.Banner, GoogleMobileAds.Api.AdPosition.Bottom);
    }

    public override void Notify(System.Enum _value)
    {
        switch (_value.Parse<kNOTIFY>())
        {
            case kNOTIFY.ShowItemTab: this.UpdateSlot(kTAB.ItemAndPackacge); break;
            case kNOTIFY.ShowRubyTab: this.UpdateSlot(kTAB.Ruby); break;
            // Passing true skips the same-tab early return, so the current tab is rebuilt after a
            // purchase or reward.
            case kNOTIFY.RefreshProduct: this.UpdateSlot(m_Tab, true); break;
            // Returns early, so these notifications neither show the shop nor hide the banner.
            case kNOTIFY.FacebookLike: this.CheckFacebookLike(); return;
            case kNOTIFY.TwitterFollow: this.CheckTwitterFollow(); return;
        }

        // Covers the case where UpdateSlot returned early for an unchanged tab without calling
        // Show.
        if (!CacheGameObject.activeSelf)
            Show();

        SingletonGameObject<AdmobManager>.Instance.HideBanner(kAD.Banner);
        SingletonGameObject<GameManager>.Instance.Notify<UILobby>(UILobby.kNOTIFY.UpdateParticleSystem);
    }

    private void DisposeSlot()
    {
        for (int i = 0, max = m_ListShopSlot.Count; i < max; ++i)
            m_ListShopSlot[i].DisposeObject();
        m_ListShopSlot.Clear();
    }

    private void LoadShopData()
    {
        TextAsset script = SingletonGameObject<ResourceManager>.Instance.LoadBundleResource<TextAsset>(kBUNDLE_NAME.Scripts, "Scripts/SHOP.json");
        JSONArray scriptArray = JSON.Parse(script.text).AsArray;

        for (int i = 0, max = scriptArray.Count; i < max; ++i)
        {
            // Each array element is written back to JSON text so that JsonUtility can map it onto
            // SHOP_DATA fields.
            string _value = scriptArray[i].ToString();
            SHOP_DATA _shopData = JsonUtility.FromJson<SHOP_DATA>(_value);

            if (_shopData.ACTIVE == 0)
                continue;

            // Entries with a non-empty IOS_ID are skipped, so only entries whose IOS_ID is null or
            // empty are kept.
            if (!string.IsNullOrEmpty(_shopData.IOS_ID))
                continue;

            m_ListShopData.Add(_shopData);
        }

        // Ascending by SORT_ORDER. List.Sort is not stable, so entries with equal SORT_ORDER may
        // end up in any order.
        m_ListShopData.Sort((_a, _b) =>
        {
            if (_a.SORT_ORDER < _b.SORT_ORDER) return -1;
            else if (_a.SORT_ORDER > _b.SORT_ORDER) return 1;
            else return 0;
        });
    }

    private void UpdateLimitedAdCount()
    {
        int uniqueKey = Constants.kIVALUE_DAILY_ADS_COUNT;
        int count = SingletonObject<DataManager>.Instance.GetIValue(uniqueKey);
        int ad = SingletonObject<DataManager>.Instance.GetGameData().LIMITED_AD_VIEW;

        // The localized text is formatted with LIMITED_AD_VIEW as {0} and the stored daily count
        // as {1}.
        string value = string.Format(SingletonGameObject<TextManager>.Instance.GetText(600039), ad, count);
        m_LabelOfViewAd.text = value;
    }

    private void UpdateSlot(kTAB _tab, bool _ignoreTabCheck = false)
    {
        // Repeated presses of the current tab do nothing unless _ignoreTabCheck is set.
        if (!_ignoreTabCheck && m_Tab == _tab)
            return;

        m_Tab = _tab;
        this.DisposeSlot();

        List<SHOP_DATA> listShopData = m_ListShopData.FindAll((_data) =>
        {
            return _data.TAB == (int)_tab;
        });

        for (int i = 0, max = listShopData.Count; i < max; ++i)
        {
            SHOP_DATA shopData = listShopData[i];

            // Each entry must pass the data manager's purchase check. A social entry is also
            // dropped once its follow or like timestamp is non-zero, and in the iOS review state.
            if (!SingletonObject<DataManager>.Instance.IsValidPurchase(shopData))
                continue;

            if (shopData.PAY_WAY == 3 && SingletonObject<DataManager>.Instance.TwitterFollow != 0)
                continue;

            if (shopData.PAY_WAY == 4 && SingletonObject<DataManager>.Instance.FacebookLike != 0)
                continue;

            if ((shopData.PAY_WAY == 3 || shopData.PAY_WAY == 4) && SingletonObject<DataManager>.Instance.IsReviewiOS())
                continue;

            UIShopSlot dataSlot = SingletonGameObject<PoolManager>.Instance.Pop<UIShopSlot>(m_Grid.transform);
            dataSlot.UpdateUI(shopData);
            // Zero-padded, so SORT_ORDER 7 becomes "07" and names compare in numeric order up to
            // 99.
            dataSlot.name = shopData.SORT_ORDER.ToString("00");

            m_ListShopSlot.Add(dataSlot);
        }

        m_Grid.Reposition();
        // Resets the scroll to its start and points any SpringPanel at zero, so a spring still
        // running cannot pull the view back to the old offset.
        m_ScrollView.ResetPosition();
        SpringPanel springPanel = m_ScrollView.GetComponent<SpringPanel>();
        if (springPanel != null)
            springPanel.target = Vector3.zero;

        // Moves the inactive-button background to x = 147 for the item tab and to x = -150 for
        // every other tab.
        float posX = m_Tab == kTAB.ItemAndPackacge ? 147.0f : -150.0f;
        m_SpriteOfInactiveBtnBG.cachedTransform.localPosition = new Vector2(posX, 0);

        this.Show();
    }

    public void OnBtnItemTab()
    {
        SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_01);
        this.UpdateSlot(kTAB.ItemAndPackacge);
    }

    public void OnBtnRubyTab()
    {
        SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_01);
        this.UpdateSlot(kTAB.Ruby);
    }

    public void OnBtnShowAds()
    {
        int uniqueKey = Constants.kIVALUE_DAILY_ADS_COUNT;
        int count = SingletonObject<DataManager>.Instance.GetIValue(uniqueKey);
        int ad = SingletonObject<DataManager>.Instance.GetGameData().LIMITED_AD_VIEW;

        // An ad plays only when the stored daily count is greater than LIMITED_AD_VIEW; otherwise
        // a toast is shown and nothing else happens.
        if (count <= ad)
        {
            SingletonGameObject<PoolManager>.Instance.Pop<UIToast>().Show(911016);
            return;
        }

        // A NotLoaded result only shows a toast. Every other state grants the reward.
        SingletonGameObject<AdmobManager>.Instance.ShowReward(kAD.GetRuby, (_state) =>
        {
            if (_state == AdmobManager.kSTATE.NotLoaded)
            {
                SingletonGameObject<PoolManager>.Instance.Pop<UIToast>().Show(600188);
                return;
            }

            this.CompleteViewAds();
        });
    }

    private void CompleteViewAds()
    {
        int uniqueKey = Constants.kIVALUE_ADS_REWARD_RUBY;
        int ruby = SingletonObject<DataManager>.Instance.GetIValue(uniqueKey);

        // On server success the callback raises LIMITED_AD_VIEW by one, shows the granted ruby
        // amount and refreshes the label. The analytics event is logged right after the request is
        // sent, without waiting for the reply.
        SingletonObject<NetworkManager>.Instance.ReqAdReward(5001, ruby, () =>
        {
            SingletonObject<DataManager>.Instance.GetGameData().LIMITED_AD_VIEW++;

            string msg = SingletonGameObject<TextManager>.Instance.GetTextFormat(600088, ruby.ToString());
            SingletonGameObject<PoolManager>.Instance.Pop<UIToast>().Show(msg);

            this.UpdateLimitedAdCount();
        }, true);

        SingletonObject<AnalyticsManager>.Instance.LogEvent(kTRACKING_NAME.Ad_Video_Obtain_Ruby);
    }

    private void CheckFacebookLike()
    {
        if (SingletonObject<DataManager>.Instance.GetGameData().FACEBOOK_LIKE != 0)
            return;

        // Registers a listener for when the app regains focus, since UIShopSlot.OnBtn sends this
        // notification just before opening the Facebook page.
        SingletonGameObject<GameManager>.Instance.AddApplicationFocusEvent(this.OnFocusFacebookEvent);
    }

    private void CheckTwitterFollow()
    {
        if (SingletonObject<DataManager>.Instance.GetGameData().TWITTER_FOLLOW != 0)
            return;

        SingletonGameObject<GameManager>.Instance.AddApplicationFocusEvent(this.OnFocusTwitterEvent);
    }

    private void OnFocusTwitterEvent(bool _focus)
    {
        // Losing focus is ignored; only the return to the app continues.
        if (!_focus) return;

        // Takes the first kept entry with PAY_WAY 3, which is null if there is none.
        SHOP_DATA shopData = m_ListShopData.Find((foundData) =>
        {
            return foundData.PAY_WAY == 3;
        });

        SingletonObject<NetworkManager>.Instance.ReqSNSReward(shopData, kPAY_WAY.Twitter, () =>
        {
            // A non-zero timestamp makes UpdateSlot drop the Twitter entry in the rebuild that
            // follows.
            SingletonObject<DataManager>.Instance.TwitterFollow = SingletonObject<NetworkManager>.Instance.GetCurrentUTCTime();
            this.UpdateSlot(m_Tab, true);
        });

        // The listener removes itself on the first focus return, so each armed notification makes
        // one reward request.
        SingletonGameObject<GameManager>.Instance.RemoveApplicationFocusEvent(this.OnFocusTwitterEvent);
    }

    private void OnFocusFacebookEvent(bool _focus)
    {
        if (!_focus) return;

        // Takes the first kept entry with PAY_WAY 4, which is null if there is none.
        SHOP_DATA shopData = m_ListShopData.Find((foundData) =>
        {
            return foundData.PAY_WAY == 4;
        });

        SingletonObject<NetworkManager>.Instance.ReqSNSReward(shopData, kPAY_WAY.Facebook, () =>
        {
            SingletonObject<DataManager>.Instance.FacebookLike = SingletonObject<NetworkManager>.Instance.GetCurrentUTCTime();
            this.UpdateSlot(m_Tab, true);
        });

        // The listener removes itself on the first focus return, so each armed notification makes
        // one reward request.
        SingletonGameObject<GameManager>.Instance.RemoveApplicationFocusEvent(this.OnFocusFacebookEvent);
    }
}
