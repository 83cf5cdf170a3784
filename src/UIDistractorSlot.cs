/*
 * Drives one pooled choice button, used either for a script choice or for a lobby spin-off entry.
 * UpdateUI or UpdateSpinOffUI fills in the visuals and sets m_Action, which OnBtn calls, so one of
 * them must run before OnBtn. For a choice, IsValied lets a free or owned choice go on at once;
 * otherwise it starts a ruby purchase or a rewarded ad, whose callbacks continue later through
 * ResBuyDistractor or MoveToNext. MoveToNext applies the choice's VALUE to its TARGET, and
 * EndEffect then moves the script to the choice's INDEX and hides UIDistractor. CheckAchievement
 * keeps success and failure streak counters in local preferences.
 */
using Bratara;

public sealed class UIDistractorSlot : H5Object
{
    /// <summary>
    /// Set by whichever Update method ran last; it stays null until then, so calling OnBtn on a
    /// slot that was never configured throws.
    /// </summary>
    System.Action                   m_Action;

    [UnityEngine.SerializeField]
    UnityEngine.GameObject          m_RootOfBuyBtn                  = null;
    [UnityEngine.SerializeField]
    UISprite                        m_SpriteOfBG                    = null;
    [UnityEngine.SerializeField]
    UISprite                        m_SpriteHint                    = null;
    [UnityEngine.SerializeField]
    UISprite                        m_SpritePayWay                  = null;
    [UnityEngine.SerializeField]
    UILabel                         m_LabelPrice                    = null;
    [UnityEngine.SerializeField]
    UILabel                         m_LabelText = null;

    /// <summary>
    /// Read by the choice handlers and by the asynchronous purchase and ad callbacks. DisposeObject
    /// clears it, so a slot taken back from the pool needs UpdateUI again.
    /// </summary>
    SELECT_DATA                     m_SelectData                    = null;
    /// <summary>
    /// Passed unchanged to UILobby when the spin-off button is pressed.
    /// </summary>
    System.Enum                     m_EnumOfSpinOff                 = null;
    /// <summary>
    /// Receives the chosen data in OnBtnSelect before MoveToNext advances the script.
    /// </summary>
    System.Action<SELECT_DATA>      m_SelectCallback                = null;

    #region [ Base Method ]
    /// <summary>
    /// Clears the choice before pushing the GameObject back to the pool, so a stale slot cannot act
    /// on old data.
    /// </summary>
    public override void DisposeObject()
    {
        m_SelectData = null;
        SingletonGameObject<PoolManager>.Instance.Push<UIDistractorSlot>(CacheGameObject);
    }
    #endregion
    #region [ Custom Method ]

    public void UpdateUI(SELECT_DATA _data, System.Action<SELECT_DATA> _callback)
    {
        // Routes OnBtn to the choice handler rather than the spin-off handler.
        m_Action                            = OnBtnSelect;
        m_SelectData                        = _data;
        m_SelectCallback                    = _callback;

        // A priced choice shows the buy button with its price only while the item is not owned.
        // Its background is "SELECT_C" whether owned or not, and a free choice uses "SELECT_A".
        if(_data.PRICE != 0)
        {
            if(SingletonObject<DataManager>.Instance.HasItem(_data.SELECT_CODE) == false)
            {
                m_LabelPrice.text           = ExtensionManager.ParseToCashFormat(_data.PRICE.ToString());
                m_SpritePayWay.spriteName   = string.Format("ITEM_{0}", 5001);
                m_SpritePayWay.MakePixelPerfect();
                m_RootOfBuyBtn.SetActive(true);
            }
            else
            {
                m_RootOfBuyBtn.SetActive(false);
            }
            
            m_SpriteOfBG.spriteName = "SELECT_C";
        }
        else
        {
            m_RootOfBuyBtn.SetActive(false);
            m_SpriteOfBG.spriteName = "SELECT_A";
        }

        // The hint is hidden on every refresh; UpdateUIForHint has to be called afterwards to show
        // it.
        m_SpriteHint.enabled = false;

        m_LabelText.text                    = SingletonGameObject<ScriptManager>.Instance.GetScript(_data.INDEX_BUTTON);

        Show();
    }

   

    /// <summary>
    /// Reuses the slot as a lobby button. m_SelectData is left as it was, so GetData and
    /// GetAffectionValue do not describe this button.
    /// </summary>
    public void UpdateSpinOffUI(int _textCode, System.Enum _enum, int _consumeItemCode  = 0, int _consumeCount = 0)
    {
        m_Action                            = OnBtnSpinOff;
        m_EnumOfSpinOff                     = _enum;

        m_SpriteHint.enabled = false;
        
        m_LabelText.text                    = SingletonGameObject<TextManager>.Instance.GetText(_textCode);

        // The cost branch leaves the background sprite untouched, so it keeps whatever name the
        // slot had before.
        if (_consumeItemCode != 0)
        {
            m_LabelPrice.text               = _consumeCount.ToString();
            m_LabelPrice.MakePixelPerfect();
            m_SpritePayWay.spriteName       = string.Format("ITEM_{0}", _consumeItemCode);
            m_SpritePayWay.ResetAnchors();
            m_SpritePayWay.MakePixelPerfect();

            // The icon is shifted left by its own right offset plus 5 and keeps its width. For
            // example, a right absolute of 20 gives an offset of 25, so left drops by 25 and right
            // ends at -5.
            int nOffSet                     = m_SpritePayWay.rightAnchor.absolute + 5;
            m_SpritePayWay.leftAnchor.absolute  -= nOffSet;
            m_SpritePayWay.rightAnchor.absolute -= nOffSet;
            
            m_RootOfBuyBtn.SetActive(true);
        }
        else
        {
            m_RootOfBuyBtn.SetActive(false);
            m_SpriteOfBG.spriteName = "SELECT_A";
        }

        Show();
    }

    public void UpdateUIForHint()
    {
        // EndEffect logs hint analytics only while this sprite is disabled, so enabling it here
        // changes what is logged.
        m_SpriteHint.enabled                = true;
    }

    public void OnBtn()
    {
        m_Action();
    }

    void OnBtnSelect()
    {
        // Give-up skips validation, the callback and MoveToNext entirely; ScriptManager handles it
        // from the notification.
        if(m_SelectData.INDEX == 0)  // Give Up
        {
            SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Caution);
            SingletonGameObject<ScriptManager>.Instance.Notify(ScriptManager.kNOTIFY.GiveUp);
            return;
        }

        // A false result is not always a refusal: a purchase or ad may now be pending, and its own
        // callback advances the script.
        if (IsValied() == true)
        {
            // The sound is chosen by affection VALUE: 0, 15 and 20 each have their own effect, and
            // any other value plays the confirm sound.
            switch (m_SelectData.VALUE)
            {
                case     0:     SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.ChoiceFail);     break;
                case    15:     SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.ChoiceSuccess);  break;
                case    20:     SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.PurchaseRuby);   break;
                default:        SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.ChoiceConfirm);  break;
            }

            // The order is streak counters first, then the owner's callback with the data, then
            // the script advance and hiding of UIDistractor.
            CheckAchievement();
            m_SelectCallback(m_SelectData);
            MoveToNext();
        }
        else
            SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.ChoiceSuccess);  // 재화부족
    }

    /// <summary>
    /// Returns true at once only for a choice with no price and no ad, or one already owned.
    /// Otherwise it returns false after possibly starting an asynchronous request; with a price and
    /// too few rubies, nothing is requested.
    /// </summary>
    private bool IsValied()
    {
        if (m_SelectData.PRICE == 0 && m_SelectData.ADVERTISEMENT == 0)
            return true;
        
        if(SingletonObject<DataManager>.Instance.HasItem(m_SelectData.SELECT_CODE) == true)
            return true;

        if (m_SelectData.PRICE != 0)
        {
            if (SingletonObject<DataManager>.Instance.HasRuby(m_SelectData.PRICE) == true)
                SingletonObject<NetworkManager>.Instance.ReqBuyDistractor(m_SelectData, ResBuyDistractor);
        }
        else
        {
            // Reached only when PRICE is 0 and ADVERTISEMENT is nonzero. This path never runs
            // CheckAchievement or m_SelectCallback; on success the server reward's response calls
            // MoveToNext directly.
            SingletonGameObject<AdmobManager>.Instance.ShowReward(kAD.FreeObject, (_state) =>
            {
                // The default state of kSTATE produces a toast and no reward request.
                if (_state == default(AdmobManager.kSTATE))
                {
                    SingletonGameObject<PoolManager>.Instance.Pop<UIToast>().Show(600188);
                    return;
                }

                SingletonObject<NetworkManager>.Instance.ReqAdReward(m_SelectData.SELECT_CODE, 1, MoveToNext);
                SingletonObject<AnalyticsManager>.Instance.LogEventBuyChoice(true);
            });
        }
        return false;
    }

    void OnBtnSpinOff()
    {
        SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.ChoiceSuccess);
        SingletonGameObject<GameManager>.Instance.Notify<UILobby>(m_EnumOfSpinOff);
    }

    /// <summary>
    /// Valid only after UpdateUI; after DisposeObject m_SelectData is null.
    /// </summary>
    public int GetAffectionValue()
    {
        return m_SelectData.VALUE;
    }

    /// <summary>
    /// Handles the purchase response. For TARGET 0 it advances immediately, reporting entry
    /// achievements for episodes 6, 11, 16 and 21. For any other target it reports the
    /// special-distractor achievement and re-runs UpdateUI with the same data, so the player must
    /// press again; that press passes IsValied if HasItem now reports the choice owned.
    /// </summary>
    private void ResBuyDistractor()
    {
        SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.PurchaseRuby);

        SingletonGameObject<GameManager>.Instance.Notify<UIAsset>(UIAsset.kNOTIFY.UpdateRuby);

        SingletonObject<AnalyticsManager>.Instance.LogEventBuyChoice(false);

        if (m_SelectData.TARGET == 0)
        {
            MoveToNext();

            // Episode-entry achievements count only in regular episodes, not other episode types.
            if (SingletonGameObject<ScriptManager>.Instance.GetCurrentType() == ScriptManager.kEPISODE_TYPE.Episode)
            {
                int nIndex = SingletonGameObject<ScriptManager>.Instance.GetCurrentIndex();
                DIRECTION_SEQ_DATA data = SingletonGameObject<ScriptManager>.Instance.GetDirectionSeqData(nIndex);
                switch (data.EPISODE_NO)
                {
                    case 6:
                        SingletonObject<AchievementManager>.Instance.ReportProgress(kACHIEVEMENT.EntryEpisode6);
                        break;
                    case 11:
                        SingletonObject<AchievementManager>.Instance.ReportProgress(kACHIEVEMENT.EntryEpisode11);
                        break;
                    case 16:
                        SingletonObject<AchievementManager>.Instance.ReportProgress(kACHIEVEMENT.EntryEpisode16);
                        break;
                    case 21:
                        SingletonObject<AchievementManager>.Instance.ReportProgress(kACHIEVEMENT.EntryEpisode21);
                        break;
                }
            }
        }
        else
        {
            SingletonObject<AchievementManager>.Instance.ReportProgress(kACHIEVEMENT.BuySpecialDistractor);
            UpdateUI(m_SelectData, m_SelectCallback);
        }
    }
    
    /// <summary>
    /// For a nonzero VALUE, it adds VALUE to TARGET's preference and shows the effect, whose
    /// completion callback is EndEffect. For example, TARGET 2 and VALUE 15 give
    /// AddPreferenceDegree(2, 15). A VALUE of 0 goes straight to EndEffect.
    /// </summary>
    private void MoveToNext()
    {
        if (m_SelectData.VALUE != 0)
        {
            SingletonGameObject<ScriptManager>.Instance.AddPreferenceDegree(m_SelectData.TARGET, m_SelectData.VALUE);
            SingletonGameObject<GameManager>.Instance.Push<UIPreferenceDegreeEffect>(Constants.kPREFAB_UI_PREFERENCE_DEGREE_EFFECT);
            // Depends on GetObject returning the effect instance that Push just created.
            UIPreferenceDegreeEffect uiEffect = SingletonGameObject<GameManager>.Instance.GetObject<UIPreferenceDegreeEffect>();
            uiEffect.UpdateUI(m_SelectData.TARGET, m_SelectData.VALUE, EndEffect);
        }
        else
        {
            EndEffect();
        }
    }

    private void EndEffect()
    {
        // Logs hint analytics while a script is playing and the hint was not shown on this slot.
        if (SingletonGameObject<ScriptManager>.Instance.IsPlay() == true && m_SpriteHint.enabled == false)
            SingletonObject<AnalyticsManager>.Instance.LogEventUseHint(false);
 
        // The choice's INDEX tells ScriptManager where to continue; hiding UIDistractor afterwards
        // removes every slot together.
        SingletonGameObject<ScriptManager>.Instance.MoveToNext( m_SelectData.INDEX);
        SingletonGameObject<GameManager>.Instance.Hide<UIDistractor>();
    }
    #endregion

    public SELECT_DATA GetData()
    {
        return m_SelectData;
    }

    /// <summary>
    /// Skips choices with TARGET 0, VALUE 0 or VALUE above 15. VALUE 15 counts as a success, and
    /// any other remaining value counts as a failure. The first entry of either kind zeroes the
    /// opposite counter, so only unbroken streaks count.
    /// </summary>
    private void CheckAchievement()
    {
        if (m_SelectData.TARGET == 0 || m_SelectData.VALUE == 0)
            return;

        if (m_SelectData.VALUE > 15)
            return;
        

        if (m_SelectData.VALUE == 15)
        {
            int nSuccess = SingletonObject<PreferenceManager>.Instance.LoadInt(kLOCAL_DATA.SuccessDistractor, 0);
            
            if (nSuccess == 0)
            {
                SingletonObject<PreferenceManager>.Instance.SaveInt(kLOCAL_DATA.FailurDistractor, 0);
                SingletonObject<PreferenceManager>.Instance.SaveInt(kLOCAL_DATA.SuccessDistractor, 1);
            }
            else
            {
                // The pre-increment makes the saved value and the compared value the same. For
                // example, a stored 2 saves 3 and reports; later successes reach 4 and more
                // without reporting again.
                SingletonObject<PreferenceManager>.Instance.SaveInt(kLOCAL_DATA.SuccessDistractor, ++nSuccess);

                if (nSuccess == 3)
                {
                    SingletonObject<AchievementManager>.Instance.ReportProgress(kACHIEVEMENT.CompleteSelector);
                }
            }
        }
        else
        {
            int nFailure = SingletonObject<PreferenceManager>.Instance.LoadInt(kLOCAL_DATA.FailurDistractor, 0);

            if (nFailure == 0)
            {
                SingletonObject<PreferenceManager>.Instance.SaveInt(kLOCAL_DATA.FailurDistractor, ++nFailure);
                SingletonObject<PreferenceManager>.Instance.SaveInt(kLOCAL_DATA.SuccessDistractor, 0);
            }
            else
            {
                // Failures mirror successes: a stored 2 becomes 3 and reports FailurSelector once.
                SingletonObject<PreferenceManager>.Instance.SaveInt(kLOCAL_DATA.FailurDistractor, ++nFailure);

                if (nFailure == 3)
                {
                    SingletonObject<AchievementManager>.Instance.ReportProgress(kACHIEVEMENT.FailurSelector);
                }
            }
        }
    }
}
