/*
 * Runs a timed hallway quest through three states: Prepare, waiting to start; Ing, counting down;
 * and Done, ready to collect. UpdateUI picks the state from the stored hallway data. It takes the
 * lead time, then subtracts the time elapsed since the server start and the seconds already cut by
 * ruby purchases and ad views. While Ing, Update counts down every frame and refreshes the timer
 * text, gauge and ad cooldown once a second. Reductions subtract seconds and animate the gauge,
 * and collecting resets the shared hallway data to a new quest.
 */
using System;
using System.Text;

using UnityEngine;

using Bratara;

///==============================
///<summary>
///UI for hallway
///</summary>
///==============================
[DisallowMultipleComponent]
public sealed class UIHallWay : H5Layer
{
    #region enum, struct
    public enum kSTATE
    {
        Prepare,
        Ing,
        Done,
    }

    public enum kNOTIFY
    {
        Change,
    }
    #endregion

    #region inspector
    [SerializeField] UILabel m_LabelOfDesc;
    [SerializeField] UILabel m_LabelOfSubTitle;
    [SerializeField] UISprite m_SpriteOfBtnBG;
    [SerializeField] UILabel m_LabelOfButton;
    [SerializeField] UISprite m_SpriteOfEmptyTool;
    [SerializeField] UISprite m_SpriteOfGauge;
    [SerializeField] GameObject m_RootOfRuby;
    [SerializeField] GameObject m_RootOfChangeBtn;
    [SerializeField] GameObject m_RootOfTextBox;
    [SerializeField] UILabel m_LabelOfRuby;
    [SerializeField] UITexture m_TextureOfPlace;
    [SerializeField] UILabel m_LabelOfPlace;
    #endregion

    #region member var
    /// <summary>
    /// Length in seconds of the gauge animation after a reduction, and the divisor that turns the
    /// animation time left into a 0 to 1 progress.
    /// </summary>
    [SerializeField] float kGAUGE_EFFECT_TIME = 1f;
    kSTATE m_State;
    /// <summary>
    /// Seconds left until the quest completes; it is decremented every frame while Ing and can go
    /// below zero.
    /// </summary>
    float m_fRemainSec;
    /// <summary>
    /// Seconds until another ad may be watched; it is reduced by one per once-a-second refresh, not
    /// per frame.
    /// </summary>
    float m_fRemainAdViewSec;
    bool m_bAdViewable;
    /// <summary>
    /// Countdown to the next once-a-second refresh of the timer text and the ad cooldown.
    /// </summary>
    float m_fRemainUpdateTime;
    /// <summary>
    /// This and m_fTargetFillAmount hold the gauge fill before and after the latest reduction,
    /// interpolated while m_fGaugeEffectTime is above zero.
    /// </summary>
    float m_fDefaulFillAmount;
    float m_fTargetFillAmount;
    float m_fGaugeEffectTime;
    float m_fQuestLeadTime;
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

        // init seconds of lead time to goal
        m_fQuestLeadTime = SingletonObject<DataManager>.Instance.GetFValue(Constants.kIVALUE_QUEST_LEAD_SEC);

        // select new hallway if not exist
        if (SingletonObject<DataManager>.Instance.GetGameData().HALLWAY_DATA.INDEX == 0)
        {
            // With no quest index yet, the layer stays hidden until the server assigns a hallway
            // at price 0; the reply then fills and shows it.
            Hide();

            SingletonObject<NetworkManager>.Instance.ReqChangeHallway(0, () => {
                UpdateUI();

                Show();
            });
        }
        else
        {            
            UpdateUI();
        }
    }

    public override void OnEscapeEvent()
    {
        // close
        SingletonGameObject<GameManager>.Instance.Pop<UIHallWay>();
    }
    #endregion

    #region cb event
    public override void Notify(Enum _value)
    {
        kNOTIFY notifyType = _value.Parse<kNOTIFY>();

        switch (notifyType)
        {
            case kNOTIFY.Change:
                {
                    UpdateUI();
                    break;
                }
        }
    }
    #endregion

    #region unity event
    void Update()
    {
        // Only the Ing state counts down; the Prepare and Done screens are static.
        if (m_State != kSTATE.Ing)
        {
            return;
        }

        UpdateGaugeEffect();

        m_fRemainSec -= Time.deltaTime;
        m_fRemainUpdateTime -= Time.deltaTime;    

        // m_fRemainSec falls every frame, but text and cooldown refresh only when this one-second
        // countdown runs out. UpdateRemainCompleteTime resets it to 1, and UpdateFixingUp zeroes
        // it so the first frame refreshes at once.
        if (m_fRemainUpdateTime > 0f)
        {
            return;
        }

        UpdateRemainAdViewTime();
        UpdateRemainCompleteTime();
    }

    void UpdateGaugeEffect()
    {
        if (m_fGaugeEffectTime <= 0f)
        {
            return;
        }

        m_fGaugeEffectTime -= Time.deltaTime;

        // t rises from 0 to 1 as the animation time runs down, e.g. with a 1 second effect and
        // 0.25 left, t is 0.75. Mathf.Lerp clamps t, so a last frame that drives the time below
        // zero still lands on the target.
        float t = 1f - (m_fGaugeEffectTime / kGAUGE_EFFECT_TIME);
        m_SpriteOfGauge.fillAmount = Mathf.Lerp(m_fDefaulFillAmount, m_fTargetFillAmount, t);
    }

    void UpdateRemainCompleteTime()
    {
        // While the gauge animation runs, only the text is refreshed and the fill and completion
        // check are left alone. Once it ends, the fill is the elapsed share of the lead time, e.g.
        // 900 seconds left of 3600 gives 0.75.
        if (m_fGaugeEffectTime <= 0f)
        {
            float fillAmount = 1f - (m_fRemainSec / m_fQuestLeadTime);
            m_SpriteOfGauge.fillAmount = fillAmount;

            if (m_fRemainSec <= 0f)
            {
                // done hallway
                UpdateDone();
                return;
            }
            
        }
        
        // update text
        int iRemainSec = (int)m_fRemainSec;
        // The remaining seconds split into hours, minutes and seconds, e.g. 3725 gives 01:02:05,
        // wrapped in an NGUI black color tag; Mathf.Max shows negative parts as 00.
        int newHour = iRemainSec / 3600;
        int newMin = (iRemainSec % 3600) / 60;
        int newSec = iRemainSec % 60;

        var sb = new StringBuilder();
        sb.Append("[000000]");
        sb.Append(Mathf.Max(0, newHour).ToString("00")); sb.Append(":");
        sb.Append(Mathf.Max(0, newMin).ToString("00")); sb.Append(":");
        sb.Append(Mathf.Max(0, newSec).ToString("00"));
        sb.Append("[-]");
        
        m_LabelOfDesc.text = sb.ToString();

        // update time
        m_fRemainUpdateTime = 1f;
    }    

    void UpdateRemainAdViewTime()
    {
        if (m_bAdViewable == true)
        {
            return;
        }

        // Update calls this once a second, so it subtracts a whole second instead of deltaTime.
        m_fRemainAdViewSec -= 1;
        
        if (m_fRemainAdViewSec >= 0f)
        {
            int rsec = (int)m_fRemainAdViewSec;
            // Only minutes and seconds are shown; whole hours are dropped by the modulo.
            int min = (rsec % 3600) / 60;
            int sec = rsec % 60;

            var sb = new StringBuilder();
            sb.Append(min.ToString("00")); sb.Append(":");
            sb.Append(sec.ToString("00"));

            m_LabelOfButton.text = sb.ToString();
        }
        else
        {
            // Once the cooldown passes zero the button shows text 600119, and the flag stops
            // further countdown.
            m_LabelOfButton.text = SingletonGameObject<TextManager>.Instance.GetText(600119);

            m_bAdViewable = true;
        }
    }

    void UpdateUI()
    {
        HALLWAY_CLIENT_DATA hallwayData = SingletonObject<DataManager>.Instance.GetGameData().HALLWAY_DATA;

        // A zero start time means the quest has not begun.
        if (hallwayData.STDT != 0)
        {
            // calc remain time
            float t1 = hallwayData.REDUCTION_QTY * SingletonObject<DataManager>.Instance.GetFValue(Constants.kIVALUE_QUEST_REDUCTION_SEC_FOR_RUBY);
            float t2 = hallwayData.AD_QTY * SingletonObject<DataManager>.Instance.GetFValue(Constants.kIVALUE_QUEST_REDUCTION_SEC_FOR_AD);
            float elapsedTime = (float)SingletonObject<UtilManager>.Instance.GetDifferentSec(
                SingletonObject<NetworkManager>.Instance.GetCurrentUTCTime(), hallwayData.STDT);
            // Example: lead 3600, 1000 seconds elapsed, one ruby cut of 600 and two ad cuts of 300
            // each leave 3600 - 1000 - 600 - 600 = 1400 seconds, so the quest stays Ing; zero or
            // less goes straight to Done.
            m_fRemainSec = m_fQuestLeadTime - elapsedTime - t1 - t2;
       
            if (m_fRemainSec > 0f)
            {
                UpdateFixingUp();
            }
            else
            {
                UpdateDone();
            }
        }
        else
        {
            UpdatePrepare();
        }      
    }

    void UpdatePlaceTexture()
    {
        HALLWAY_CLIENT_DATA hallwayData = SingletonObject<DataManager>.Instance.GetGameData().HALLWAY_DATA;
        
        // The quest index chooses both the texture file in the Textures bundle and the place name
        // text.
        string path = string.Format("Textures/Hallway/Hallway_{0}.png", hallwayData.INDEX);

        m_TextureOfPlace.mainTexture = SingletonGameObject<ResourceManager>.Instance.LoadBundleResource<Texture2D>(kBUNDLE_NAME.Textures.ToString(), path);
        m_LabelOfPlace.text = SingletonGameObject<TextManager>.Instance.GetText(hallwayData.INDEX);
    }

    void UpdatePrepare()
    {
        m_SpriteOfEmptyTool.enabled = false;
        m_SpriteOfGauge.enabled = false;
        m_SpriteOfBtnBG.spriteName = "BIG_BUTTON_B";

        m_LabelOfSubTitle.text = SingletonGameObject<TextManager>.Instance.GetText(800033);
        m_LabelOfButton.text = SingletonGameObject<TextManager>.Instance.GetText(600118);
        m_LabelOfDesc.text = SingletonGameObject<TextManager>.Instance.GetText(600117); ;
        m_LabelOfDesc.fontSize = 30;

        m_RootOfRuby.SetActive(false);
        m_RootOfChangeBtn.SetActive(true);
        m_RootOfTextBox.SetActive(false);

        UpdatePlaceTexture();

        m_State = kSTATE.Prepare; 
    }

    void UpdateFixingUp()
    {
        HALLWAY_CLIENT_DATA hallwayData = SingletonObject<DataManager>.Instance.GetGameData().HALLWAY_DATA;
        
        m_SpriteOfEmptyTool.enabled = true;
        m_SpriteOfGauge.enabled = true;
        m_SpriteOfGauge.fillAmount = 0;
        m_SpriteOfBtnBG.spriteName = "BIG_BUTTON_A";

        m_LabelOfSubTitle.text = SingletonGameObject<TextManager>.Instance.GetTextFormat(800015, hallwayData.INDEX);
        m_LabelOfDesc.text =string.Empty;
        m_LabelOfDesc.fontSize = 50;
        m_LabelOfButton.text = SingletonGameObject<TextManager>.Instance.GetText(600119);
        m_LabelOfRuby.text = SingletonObject<DataManager>.Instance.GetIValue(Constants.kIVALUE_QUEST_REDUCTION_PRICE).ToString();

        m_RootOfRuby.SetActive(true);
        m_RootOfChangeBtn.SetActive(false);
        m_RootOfTextBox.SetActive(true);

        int maxAdViewDelay = SingletonObject<DataManager>.Instance.GetIValue(Constants.kIVALUE_QUEST_AD_VIEW_DELAY);
        // With no ad ever viewed, elapsed time counts as the full delay, so the ad is available at
        // once; e.g. a 600 second delay viewed 200 seconds ago leaves 400.
        int elapsedSec = (hallwayData.AD_DT == 0) ? maxAdViewDelay :
            (int)SingletonObject<UtilManager>.Instance.GetDifferentSec(SingletonObject<NetworkManager>.Instance.GetCurrentUTCTime(), hallwayData.AD_DT);
        m_fRemainAdViewSec = maxAdViewDelay - elapsedSec;
        m_bAdViewable = (m_fRemainAdViewSec <= 0f) ? true : false;
        
        // Zeroing the refresh countdown makes the next Update refresh the text at once. Zeroing
        // the animation time lets the gauge follow the plain remaining time.
        m_fRemainUpdateTime = 0f;
        m_fGaugeEffectTime = 0f;       

        UpdatePlaceTexture();

        m_State = kSTATE.Ing;
    }

    void UpdateDone()
    {
        m_SpriteOfGauge.enabled = true;
        m_SpriteOfGauge.fillAmount = 1f;

        m_SpriteOfBtnBG.spriteName = "BIG_BUTTON_A";

        m_LabelOfSubTitle.text = string.Empty;
        m_LabelOfButton.text = SingletonGameObject<TextManager>.Instance.GetText(600001);        
        m_LabelOfDesc.text = SingletonGameObject<TextManager>.Instance.GetTextWithColor(600187, "000000"); ;
        m_LabelOfDesc.fontSize = 50;

        m_RootOfRuby.SetActive(false);
        m_RootOfChangeBtn.SetActive(false);
        m_RootOfTextBox.SetActive(true);

        UpdatePlaceTexture();

        m_State = kSTATE.Done;
    }
    #endregion

    #region event
    public void OnBtn()
    {
        switch(m_State)
        {
            case kSTATE.Prepare:
                {
                    // The server reply starts the countdown from the full lead time.
                    SingletonObject<NetworkManager>.Instance.ReqStartHallway(
                    () => 
                    {
                        SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_01);

                        m_fRemainSec = m_fQuestLeadTime;
                        UpdateFixingUp();
                    });

                    break;
                }

            case kSTATE.Ing:
                {
                    // The ad button does nothing until its cooldown has run out.
                    if (m_fRemainAdViewSec > 0)
                    {
                        return;
                    }

                    SingletonGameObject<AdmobManager>.Instance.ShowReward(kAD.QuestReduction, (_state) =>
                    {
                        // An ad that failed to load shows toast 600188 and leaves the quest
                        // unchanged; any other result reports the view to the server.
                        if (_state == AdmobManager.kSTATE.NotLoaded)
                        {
                            SingletonGameObject<PoolManager>.Instance.Pop<UIToast>().Show(600188);
                            return;
                        }

                        // update ad view time
                        SingletonObject<NetworkManager>.Instance.ReqAdViewForHallway(ResAdViewForHallway);
                    });

                    break;
                }

            case kSTATE.Done:
                {
                    int newQuestIndex = SingletonObject<DataManager>.Instance.GetRndQuestIndex(-1);
                    // The reward is looked up for the current index before the request, because
                    // the reply overwrites INDEX with the newly drawn quest.
                    QUEST_REWARD_DATA reward = SingletonObject<DataManager>.Instance.GetQuestReward(SingletonObject<DataManager>.Instance.GetGameData().HALLWAY_DATA.INDEX);
                    SingletonObject<NetworkManager>.Instance.ReqFinishedHallway(newQuestIndex, reward, () => 
                    {
                        SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.GetItem);

                        HALLWAY_CLIENT_DATA hallwayData = SingletonObject<DataManager>.Instance.GetGameData().HALLWAY_DATA;
                        // Clearing the start time and the reduction counts makes UpdateUI take the
                        // Prepare branch for the new quest.
                        hallwayData.STDT = 0;
                        hallwayData.REDUCTION_QTY = 0;
                        hallwayData.AD_QTY = 0;
                        hallwayData.AD_DT = 0;
                        hallwayData.INDEX = newQuestIndex;

                        UpdateUI();

                        SingletonGameObject<GameManager>.Instance.Push<UIHallwayReward>(Constants.kPREFAB_UI_HALL_WAY_REWARD, null);
                        UIHallwayReward popup = SingletonGameObject<GameManager>.Instance.GetObject<UIHallwayReward>();

                        popup.UpdateUI(reward);

                        SingletonGameObject<GameManager>.Instance.Notify<UILobby>(UILobby.kNOTIFY.InitHallWay);
                    });

                    break;
                }
        }
    }

    public void OnBtnUseRuby()
    {        
        if (m_State == kSTATE.Done)
        {
            // In Done the ruby button collects, just as the main button does.
            OnBtn();
        }
        else if (m_State == kSTATE.Ing)
        {
            SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_01);

            // With no time left there is nothing to reduce, so no confirm popup opens; the touch
            // sound still plays.
            if (m_fRemainSec < 0f)
            {
                return;
            }

            UIPopup popup = SingletonGameObject<GameManager>.Instance.GetObject<UIPopup>();
            popup.UpdateUI(600120);
            popup.UpdateCancelBtn(true, null, 600002);
            // Confirming calls ReqReductionHallWay; the cancel button gets no callback.
            popup.UpdateConfirmBtn(true, ReqReductionHallWay, 600001);
            popup.Show();
        }
    }

    public void OnBtnChangeQuest()
    {
        SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_01);

        // show popup
        SingletonGameObject<GameManager>.Instance.Push<UIHallwayChange>(Constants.kPREFAB_UI_HALL_WAY_CHANGE, null);
    }

    void ReqReductionHallWay()
    {
        // check ruby
        int price = SingletonObject<DataManager>.Instance.GetIValue(Constants.kIVALUE_QUEST_REDUCTION_PRICE);
        // Ruby ownership is checked first; on false no request is sent.
        if (SingletonObject<DataManager>.Instance.HasRuby(price, true) == false)
        {
            return;
        }

        SingletonObject<NetworkManager>.Instance.ReqReductionHallway(price,
            () => {
                GAME_DATA gameData = SingletonObject<DataManager>.Instance.GetGameData();
                // Incrementing REDUCTION_QTY keeps a later UpdateUI recalculation in step with the
                // seconds subtracted here.
                gameData.HALLWAY_DATA.REDUCTION_QTY += 1;
                float remainTime = SingletonObject<DataManager>.Instance.GetFValue(Constants.kIVALUE_QUEST_REDUCTION_SEC_FOR_RUBY);
                m_fRemainSec -= remainTime;
                // If the cut finishes the quest there is no animation, so UpdateRemainCompleteTime
                // fills the gauge and switches to Done at once. Otherwise the gauge animates from
                // the old fill to the new, e.g. lead 3600, 1800 left and a 600 second cut go from
                // 0.5 to about 0.667.
                m_fGaugeEffectTime = (m_fRemainSec <= 0) ? 0f : kGAUGE_EFFECT_TIME;                
                m_fDefaulFillAmount = 1f - ((m_fRemainSec + remainTime) / m_fQuestLeadTime);
                m_fTargetFillAmount = 1f - (m_fRemainSec / m_fQuestLeadTime);
                
                UpdateRemainCompleteTime();

                // tracking log
                SingletonObject<AnalyticsManager>.Instance.LogEvent(kTRACKING_NAME.Reduction_Quest_Use_Ruby);
            });
    }

    void ResAdViewForHallway()
    {
        HALLWAY_CLIENT_DATA hallwayData = SingletonObject<DataManager>.Instance.GetGameData().HALLWAY_DATA;
        // Stamping AD_DT and counting AD_QTY update the values UpdateFixingUp and UpdateUI read to
        // rebuild the cooldown and remaining time.
        hallwayData.AD_DT = SingletonObject<NetworkManager>.Instance.GetCurrentUTCTime();
        hallwayData.AD_QTY++;
        
        // The cooldown restarts at the full delay, and clearing the flag returns the button to
        // countdown text on the refresh below.
        m_fRemainAdViewSec = SingletonObject<DataManager>.Instance.GetFValue(Constants.kIVALUE_QUEST_AD_VIEW_DELAY);
        m_bAdViewable = false;
        
        float remainTime = SingletonObject<DataManager>.Instance.GetFValue(Constants.kIVALUE_QUEST_REDUCTION_SEC_FOR_AD);
        m_fRemainSec -= remainTime;
        m_fGaugeEffectTime = (m_fRemainSec <= 0) ? 0f : kGAUGE_EFFECT_TIME;
        m_fDefaulFillAmount = 1f - ((m_fRemainSec + remainTime) / m_fQuestLeadTime);
        m_fTargetFillAmount = 1f - (m_fRemainSec / m_fQuestLeadTime);

        UpdateRemainAdViewTime();
        // Both refreshes run now instead of waiting for the next one-second tick.
        UpdateRemainCompleteTime();

        // tracking log
        SingletonObject<AnalyticsManager>.Instance.LogEvent(kTRACKING_NAME.Reduction_Quest_Ad_View);
    }
    #endregion
}
