/*
 * Popup for swapping the current hallway quest, either by watching a reward ad once its cooldown
 * has passed or by paying rubies. UpdateUI derives the cooldown from the last ad view time and
 * toggles the enabled and disabled ad sprites. Update counts the cooldown down a whole second at a
 * time. Either button ends in a change request whose reply closes this popup and notifies
 * UIHallWay to rebuild.
 */
using UnityEngine;

using Bratara;

///==============================
///<summary>
///hallway change popup
///</summary>
///==============================
[DisallowMultipleComponent]
public sealed class UIHallwayChange : H5Layer
{
    #region inspector
    [SerializeField] UISprite m_SpriteOfEnableAd;
    [SerializeField] UISprite m_SpriteOfDisableAd;
    [SerializeField] UILabel m_LabelOfAd;
    [SerializeField] UILabel m_LabelOfRuby;
    #endregion

    #region member var
    /// <summary>
    /// Accumulates frame time so the cooldown steps down by exactly one second at a time.
    /// </summary>
    float m_fTick;
    /// <summary>
    /// Seconds of ad cooldown left; zero or below means the ad can be watched.
    /// </summary>
    float m_fRemainTime;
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

        EscapeEvent = true;

        UpdateUI();
    }

    public override void OnEscapeEvent()
    {
        SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_01);

        SingletonGameObject<GameManager>.Instance.Pop<UIHallwayChange>();
    }
    #endregion

    #region unity event
    void Update()
    {
        if (m_fRemainTime <= 0)
        {
            return;
        }

        m_fTick += Time.deltaTime;
        if (m_fTick < 1f)
        {
            return;
        }

        // Subtracting 1 instead of zeroing the tick carries leftover frame time into the next
        // second.
        m_fTick -= 1f;
        m_fRemainTime--;

        if (m_fRemainTime <= 0)
        {
            UpdateEnableAd();
        }
        else
        {
            UpdateRemainTime();
        }
    }
    #endregion

    #region custom
    public void UpdateUI()
    {
        HALLWAY_CLIENT_DATA hallwayData = SingletonObject<DataManager>.Instance.GetGameData().HALLWAY_DATA;
        long now = SingletonObject<NetworkManager>.Instance.GetCurrentUTCTime();
        int maxAdLimitSec = SingletonObject<DataManager>.Instance.GetIValue(Constants.kIVALUE_QUEST_AD_VIEW_DELAY);
        
        if (hallwayData.AD_DT != 0)
        {
            double diffSec = SingletonObject<UtilManager>.Instance.GetDifferentSec(now, hallwayData.AD_DT);
            // A non-positive difference (the same second, or a device clock behind the server's)
            // counts as no time passed, so the whole delay remains.
            if (diffSec > 0)
            {
                // Example: a 600 second delay with the last view 130 seconds ago leaves 470, shown
                // as 07 : 50. A view older than the delay gives a negative value, which enables
                // the ad.
                m_fRemainTime = maxAdLimitSec - (int)diffSec;
            }
            else
            {
                m_fRemainTime = maxAdLimitSec;
            }
        }
        else
        {
            // No ad ever viewed means no cooldown.
            m_fRemainTime = 0;
        }

        if (m_fRemainTime > 0)
        {
            m_SpriteOfEnableAd.enabled = false;
            m_SpriteOfDisableAd.enabled = true;

            UpdateRemainTime();
        }
        else
        {
            UpdateEnableAd();
        }

        Show();
    }

    void UpdateEnableAd()
    {
        m_SpriteOfEnableAd.enabled = true;
        m_SpriteOfDisableAd.enabled = false;
        m_LabelOfAd.text = SingletonGameObject<TextManager>.Instance.GetText(800034);
    }

    void UpdateRemainTime()
    {
        int remainSec = (int)m_fRemainTime;
        int min = remainSec / 60;
        int sec = remainSec % 60;
        m_LabelOfAd.text = string.Format("{0} : {1}", min.ToString("00"), sec.ToString("00"));
    }
    #endregion

    #region event
    public void OnBtnChangeQuestWithAd()
    {
        // During the cooldown the button only plays a touch sound.
        if (m_fRemainTime > 0f)
        {
            SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_01);
            return;
        }

        SingletonGameObject<AdmobManager>.Instance.ShowReward(kAD.QuestChange, (_state) =>
        {
            // An ad that failed to load shows toast 600188 and changes nothing; any other result
            // asks for the change at price 0.
            if (_state == AdmobManager.kSTATE.NotLoaded)
            {
                SingletonGameObject<PoolManager>.Instance.Pop<UIToast>().Show(600188);
                return;
            }

            ReqChangeQuest();
        });
    }

    public void OnBtnChangeQuestWithRuby()
    {
        SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_01);

        // check ruby
        int price = SingletonObject<DataManager>.Instance.GetIValue(Constants.kIVALUE_QUEST_CHANGE_PRICE);
        // Ruby ownership is checked first; on false no request is sent.
        if (SingletonObject<DataManager>.Instance.HasRuby(price, true) == false)
        {
            return;
        }

        ReqChangeQuest(price);
    }

    /// <summary>
    /// The price defaults to 0 for the ad path. The reply pops this popup and sends Change, so
    /// UIHallWay re-runs its UpdateUI on the new hallway data.
    /// </summary>
    void ReqChangeQuest(int _price = 0)
    {
        SingletonObject<NetworkManager>.Instance.ReqChangeHallway(_price, () => {
            SingletonGameObject<GameManager>.Instance.Pop<UIHallwayChange>();
            SingletonGameObject<GameManager>.Instance.Notify<UIHallWay>(UIHallWay.kNOTIFY.Change);
        });
    }
    #endregion
}
