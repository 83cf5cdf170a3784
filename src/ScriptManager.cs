/*
 * Runs a visual-novel style episode player. It loads the direction-sequence, choice and
 * critical-choice tables once, then loads one episode's stage-direction and dialogue files when
 * the episode starts, and steps through numbered lines driven by taps or auto mode in Update.
 * Callers first call PrepareEpisode, plus SetSpinOffCharCode for character-specific types, then
 * StartEpisode; UI screens report back through Notify, which clears effect-busy flags, resolves
 * choices and ends the episode. At the end of a script Skip sends the result to the server, and
 * the FinishedEpisode notification may show an interstitial ad before returning to the lobby.
 */
using GoogleMobileAds.Api;
using Bratara;
using SimpleJSON;
using System;
using System.Collections.Generic;
using UnityEngine;
using static Constants;

public sealed class ScriptManager : SingletonGameObject<ScriptManager>
{
    /// <summary>
    /// Playback state read by Update. None and SelectDistractor ignore input and auto advance.
    /// Distractor means lines are being read from a choice branch, which MoveToNext leaves when it
    /// reaches a line with SCRIPT_TYPE 0.
    /// </summary>
    public enum kSTATE
    {
        None,
        Episode,
        SelectDistractor,
        Distractor,
    }

    public enum kCRITICAL_STATE
    {
        None,
        Success,
        Failure,
    }

    /// <summary>
    /// Parsed from the EP_TYPE value of direction-sequence rows. Patrol, Precaution, Memory_01,
    /// Memory_02, Ending and Gift rows are looked up per character through m_nSpinOffCharCode.
    /// TrueEnding rows are looked up by type alone, and the rest by episode index.
    /// </summary>
    public enum kEPISODE_TYPE
    {
        None = -1,
        Prologue,
        Episode,                // 수상한 에피소드 
        Critical,               // 치명적 상황
        Patrol,                 // 동변 그리기 ( 순찰 )
        Precaution,             // 동변 그리기 ( 예방 )
        Ending,                 // 엔딩
        Memory_01,              // 기억 - 1
        Memory_02,              // 기억 - 2
        Gift,                   // 선물 
        TrueEnding,             // 히든 엔딩
    }

    /// <summary>
    /// Messages accepted by Notify. The End*Effect values clear the matching busy flag that blocks
    /// advancing. Auto and FastAuto toggle their modes instead of setting them.
    /// </summary>
    public enum kNOTIFY
    {
        BeginEpisode,
        GoodClothes,
        BadClothes,
        EndCharacterEffect,
        EndScreenEffect,
        EndTalkEffect,
        EndAnimationEffect,
        GiveUp,
        FinishedEpisode,

        WrongChoice,
        Auto,
        FastAuto,

        InputNickname, 
    }

    public enum kSCRIPT_TYPE
    {
        None,
        Select,
        Critical,
    }

    private int m_nObjectToBeUsed;                                          // 방해꾼 대상이 되는 유물 코드 
    private int m_nSpinOffCharCode;                                         // 동변 등장인물 코드 
    private int m_nIndex;
    /// <summary>
    /// SCRIPT_TYPE of the branch entered through MoveToNext(int). While m_State is Distractor,
    /// lines with a different non-zero type are skipped.
    /// </summary>
    private int m_nScriptType;
    private kSTATE m_State;
    /// <summary>
    /// Key into m_DicDirectionSeq for the running episode. For character-specific and true-ending
    /// types, LoadEpisode overwrites it with the matched row's INDEX.
    /// </summary>
    private int m_nEpisodeIndex;
    /// <summary>
    /// Busy flags. While any of them is true, IsEffectProgress reports an effect running, so a tap
    /// finishes effects instead of advancing and auto mode waits.
    /// </summary>
    private bool m_bCharacterEffect;
    private bool m_bScreenEffect;
    private bool m_bTalkEffect;                                             // 이름, 대사 활성 상태 
    private bool m_bAniEffect;
    private Camera m_Camera;
    private bool m_bAutoEnter;                                              // 다음 대사로 자동으로 넘어가는 것 
    private bool m_bFastAuto;
    /// <summary>
    /// When set, reaching the end of the script finishes the episode directly. This skips the
    /// reward popup, the true-ending request and the result report in Skip.
    /// </summary>
    private bool m_bAgainView;

    /// <summary>
    /// Reward built by UpdateRewardItem from m_nRewardCode. While it is still null, a pending code
    /// triggers the reward popup, so the popup appears at most once per episode.
    /// </summary>
    private ITEM_DATA m_RewardItemData;
    private int m_nRewardCode;
    /// <summary>
    /// Tables keyed by INDEX. The direction-sequence rows for all episodes are loaded once; the
    /// current episode's line directions and texts are reloaded by LoadEpisode.
    /// </summary>
    private Dictionary<int, DIRECTION_SEQ_DATA> m_DicDirectionSeq = new Dictionary<int, DIRECTION_SEQ_DATA>();
    private Dictionary<int, EPISODE_DATA> m_DicEpisode = new Dictionary<int, EPISODE_DATA>();
    private Dictionary<int, SCRIPT_DATA> m_DicScript = new Dictionary<int, SCRIPT_DATA>();
    /// <summary>
    /// All choice rows. Rows sharing a SELECT_CODE form one choice: the row with INDEX 0 names the
    /// object, and the others name the lines to jump to.
    /// </summary>
    private List<SELECT_DATA> m_ListSelect = new List<SELECT_DATA>();
    /// <summary>
    /// Preference points per character code, gathered during an episode and sent with the finish
    /// request. StartEpisode clears it.
    /// </summary>
    private Dictionary<int, int> m_DicOfPreferenceDegree = new Dictionary<int, int>();
    private Dictionary<int, SELECT_CRITICAL_DATA> m_DicSelectCritical = new Dictionary<int, SELECT_CRITICAL_DATA>();

    /// <summary>
    /// Set by PrepareEpisode and reset to None when FinishedEpisode runs. The reset also keeps that
    /// notification from running twice.
    /// </summary>
    private kEPISODE_TYPE m_PreparedEpisodeType = kEPISODE_TYPE.None;
    /// <summary>
    /// Cleared by BadClothes or WrongChoice. A Critical episode is reported through
    /// ReqFinishedCritical only while this stays true.
    /// </summary>
    private bool m_bSuccessCritical = true;

    public ScriptManager()
    {
    }

    /// <summary>
    /// Clears the loaded tables and reward state, then destroys this object's GameObject
    /// immediately.
    /// </summary>
    public override void DisposeObject()
    {
        m_RewardItemData = null;
        m_bAgainView = false;
        m_nRewardCode = 0;
        m_DicDirectionSeq.Clear();
        m_DicEpisode.Clear();
        m_DicScript.Clear();
        m_ListSelect.Clear();
        m_DicSelectCritical.Clear();

        DestroyImmediate(CacheGameObject);
    }

    /// <summary>
    /// The main camera is needed for touch tests in Update. The three tables loaded here serve
    /// every later episode, so this must run before PrepareEpisode or StartEpisode.
    /// </summary>
    public override void Initialization()
    {
        m_Camera = SingletonObject<UtilManager>.Instance.FindObject<Camera>(kTAG.MainCamera.ToString());
        LoadDirectionSeq();
        LoadSelect();
        LoadSelectCritical();
    }

    public override void Notify(Enum _value)
    {
        switch (_value.Parse<kNOTIFY>())
        {
            case kNOTIFY.BeginEpisode:
                m_State = kSTATE.Episode;
                GameManager.Instance.Show<UITalkBox>();
                GameManager.Instance.Show<UICharacter>();
                MoveToNext();
                break;
            // Outcome of a critical choice. GetCriticalSelectData reads the current line, so
            // m_nIndex must still be the line whose SELECT_CRITICAL_TYPE opened the choice;
            // playback then jumps to that row's success or failure line.
            case kNOTIFY.GoodClothes:
                m_State = kSTATE.Episode;
                GameManager.Instance.Show<UITalkBox>();
                MoveToNext(GetCriticalSelectData().SUCCESS_INDEX);
                break;
            case kNOTIFY.BadClothes:
                // Failure also marks the critical episode as failed, so Skip later reports it
                // through ReqFinishedEpisode instead of ReqFinishedCritical.
                m_bSuccessCritical = false;
                m_State = kSTATE.Distractor;
                GameManager.Instance.Show<UITalkBox>();
                MoveToNext(GetCriticalSelectData().FAIL_INDEX);
                break;
            case kNOTIFY.EndCharacterEffect:
                m_bCharacterEffect = false;
                break;
            case kNOTIFY.EndScreenEffect:
                m_bScreenEffect = false;
                break;
            case kNOTIFY.EndTalkEffect:
                m_bTalkEffect = false;
                break;
            case kNOTIFY.EndAnimationEffect:
                m_bAniEffect = false;
                break;
            case kNOTIFY.GiveUp:
                {
                    SingletonObject<AnalyticsManager>.Instance.LogEventEpisodeEscape();
                    DisposeScript();
                }
                break;
            case kNOTIFY.FinishedEpisode:
                {
                    // FinishedEpisode can arrive from Skip callbacks, the again-view path in
                    // Update or FinishTrueEnding. The None check and the reset below let it run
                    // once per prepared episode.
                    if (m_PreparedEpisodeType == kEPISODE_TYPE.None)
                    {
                        return;
                    }

                    SingletonObject<AnalyticsManager>.Instance.LogEventEpisodeEnd();
                    m_PreparedEpisodeType = kEPISODE_TYPE.None;
                    GameManager.Instance.Notify<UITalkBox>(UITalkBox.kNOTIFY.HideTalkBox);
                    // Hides the talk box and plays screen effect 99. The rest of the teardown
                    // continues in the callback once the screen effect UI invokes it.
                    UpdateScreenEffect(99, false, (_playDirection, _playTalk) =>
                    {
                        // 전면 광고 
                        if (SingletonObject<DataManager>.Instance.IsRemoveAd() == false && m_nEpisodeIndex >= SingletonObject<DataManager>.Instance.GetIValue(kIVALUE_START_INTERSTITIAL_AD))
                        {
                            // An interstitial is considered only when ads are not removed and this
                            // episode index has reached the configured start value. CheckRate then
                            // decides using the configured rate.
                            int nRate = SingletonObject<DataManager>.Instance.GetIValue(kIVALUE_RATE_INTERSTITIAL_AD);
                            if (SingletonObject<UtilManager>.Instance.CheckRate(nRate))
                            {
                                // After the ad closes, DisposeScript is queued through
                                // EventManager instead of being called inside the ad callback. The
                                // return keeps DisposeScript from also running directly below.
                                SingletonGameObject<AdmobManager>.Instance.ShowInterstitial(kAD.Interstitial, () =>
                                {
                                    SingletonGameObject<EventManager>.Instance.AddEvent(DisposeScript);
                                });
                                return;
                            }
                        }

                        DisposeScript();
                    });
                }
                break;
            case kNOTIFY.WrongChoice:
                m_bSuccessCritical = false;
                break;
            case kNOTIFY.Auto:
                // Both auto flags are toggles. Update clears both when the script runs out of
                // lines.
                m_bAutoEnter = !m_bAutoEnter;
                break;
            case kNOTIFY.FastAuto:
                m_bFastAuto = !m_bFastAuto;
                break; 
            case kNOTIFY.InputNickname:
                {
                    // Marks the talk effect busy, so taps and auto mode wait until EndTalkEffect
                    // clears it.
                    m_bTalkEffect = true; 
                }
                break; 
        }
    }

    /// <summary>
    /// Tears down the episode UI and returns to the lobby. Setting the state to None stops Update
    /// from handling input.
    /// </summary>
    private void DisposeScript()
    {
        DisposeUI();
        m_State = kSTATE.None;
        GameManager.Instance.Show<UIAsset>();
        GameManager.Instance.Show<UILobby>();
        GameManager.Instance.Hide<UICriticalSituation>();
        GameManager.Instance.Notify<UILobby>(UILobby.kNOTIFY.ShowLobbyScene);
    }

    /// <summary>
    /// Resets reward state and again-view, clears the talk log and hides every episode screen. The
    /// banner is hidden only when ads are enabled, matching StartEpisode.
    /// </summary>
    private void DisposeUI()
    {
        m_RewardItemData = null;
        m_bAgainView = false;
        m_nRewardCode = 0;
        GameManager.Instance.Notify<UITalkBox>(UITalkBox.kNOTIFY.ClearLog);
        GameManager.Instance.Hide<UITalkBox>();
        GameManager.Instance.Hide<UIBackground>();
        GameManager.Instance.Hide<UICharacter>();
        GameManager.Instance.Hide<UIDistractor>();
        GameManager.Instance.Hide<UIAnimationEffect>();
        GameManager.Instance.Hide<UIScreenEffect>();


        if (SingletonObject<DataManager>.Instance.IsRemoveAd() == false)
        {
            SingletonGameObject<AdmobManager>.Instance.HideBanner(kAD.Banner);
        }
    }

    private void Update()
    {
        // Nothing happens while no episode is playing or while a choice screen waits for the
        // player.
        if (m_State == kSTATE.None || m_State == kSTATE.SelectDistractor)
        {
            return;
        }

        // Auto mode waits for every effect to end, then advances one line per frame. When the
        // script has no next line it drops back to manual mode, so the end-of-episode steps below
        // need a tap.
        if (m_bAutoEnter)
        {
            if (IsEffectProgress())
            {
                return;
            }

            if (MoveToNext())
            {
                return;
            }

            m_bAutoEnter = false;
            m_bFastAuto = false;
        }
        else
        {
            if (Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.LeftArrow))
            {
                // Taps that hit an object under the main camera belong to that UI and do not
                // advance the script.
                GameObject _obj = SingletonObject<UtilManager>.Instance.GetTouchObject(m_Camera);
                if (_obj != null)
                {
                    return;
                }

                // A tap during an effect tells all four effect UIs to finish at once instead of
                // advancing.
                if (IsEffectProgress())
                {
                    GameManager.Instance.Notify<UITalkBox>(UITalkBox.kNOTIFY.EndEffect);
                    GameManager.Instance.Notify<UICharacter>(UICharacter.kNOTIFY.EndEffect);
                    GameManager.Instance.Notify<UIScreenEffect>(UIScreenEffect.kNOTIFY.EndEffect);
                    GameManager.Instance.Notify<UIAnimationEffect>(UIAnimationEffect.kNOTIFY.EndEffect);
                    return;
                }

                // Once MoveToNext finds no line, the end-of-script steps run in order, each
                // returning when it acts: again-view finish, one reward popup, the true-ending
                // request, then Skip to report the result. Another tap is needed after the reward
                // popup before Skip runs.
                if (MoveToNext())
                {
                    return;
                }

                if (m_bAgainView)
                {
                    Notify(kNOTIFY.FinishedEpisode);
                    return;
                }

                if (m_nRewardCode != 0 && m_RewardItemData == null)
                {
                    if (UpdateRewardItem())
                    {
                        return;
                    }
                }

                if (m_PreparedEpisodeType == kEPISODE_TYPE.TrueEnding)
                {
                    FinishTrueEnding();
                    return;
                }

                Skip();
            }
        }
    }

    /// <summary>
    /// Stores the index and derives the type from the direction table. For example, 0 yields None
    /// and an index missing from the table yields Ending, through GetEpisodeType.
    /// </summary>
    public kEPISODE_TYPE PrepareEpisode(int _episodeIndex)
    {
        m_nEpisodeIndex = _episodeIndex;
        m_PreparedEpisodeType = GetEpisodeType(m_nEpisodeIndex);

        return m_PreparedEpisodeType;
    }

    /// <summary>
    /// Sets only the type and leaves the episode index as it is. This suits the character-specific
    /// and true-ending types, whose index LoadEpisode finds by searching.
    /// </summary>
    public void PrepareEpisode(kEPISODE_TYPE _type)
    {
        m_PreparedEpisodeType = _type;
    }

    public void SetSpinOffCharCode(int _code)
    {
        m_nSpinOffCharCode = _code;
    }

    public void SetAgainView(bool _again)
    {
        m_bAgainView = _again;
    }

    public int GetSpinOffCharCode()
    {
        return m_nSpinOffCharCode;
    }

    /// <summary>
    /// Precondition: PrepareEpisode has run, plus SetSpinOffCharCode for character-specific types.
    /// Per-episode progress and modes are reset before loading, so a previous episode's preference
    /// points, item code, auto modes and critical failure do not carry over. If LoadEpisode fails,
    /// the steps after it do not run.
    /// </summary>
    public void StartEpisode()
    {
        if (SingletonObject<DataManager>.Instance.IsRemoveAd() == false)
        {
            SingletonGameObject<AdmobManager>.Instance.ShowBanner(kAD.Banner, AdPosition.Bottom);
        }

        SingletonGameObject<SoundManager>.Instance.StopBGM(true);
        GameManager.Instance.Hide<UILobby>();
        GameManager.Instance.Notify<UIAsset>(UIAsset.kNOTIFY.ShowEpisode);

        m_DicOfPreferenceDegree.Clear();
        m_nObjectToBeUsed = 0;
        m_bAutoEnter = false;
        m_bFastAuto = false;
        m_bSuccessCritical = true;
        if (LoadEpisode() == false)
        {
            return;
        }

        // GetEpisodeData(1) assumes the direction file has a line with INDEX 1; its background is
        // set before any line plays.
        EPISODE_DATA firstEpisode = GetEpisodeData(1);
        UpdateBG(firstEpisode.BG);
        GameManager.Instance.Show<UIBackground>();

        GameManager.Instance.Push<UIEntryEffect>(kPREFAB_UI_INGAME_ENTRY_EFFECT, null);

        SingletonObject<AnalyticsManager>.Instance.LogEventEpisodeStart();
    }

    /// <summary>
    /// Each JSON array element is re-serialized and mapped by JsonUtility onto DIRECTION_SEQ_DATA.
    /// Dictionary.Add throws if two rows share an INDEX.
    /// </summary>
    private void LoadDirectionSeq()
    {
        TextAsset TextAsset = SingletonGameObject<ResourceManager>.Instance.LoadBundleResource<TextAsset>(kBUNDLE_NAME.Scripts, "Scripts/DIRECTION_SEQ.json");
        JSONArray jsonArray = JSON.Parse(TextAsset.text).AsArray;
        int nCount = jsonArray.Count;

        for (int i = 0; i < nCount; i++)
        {
            string jsonData = jsonArray[i].ToString();
            DIRECTION_SEQ_DATA directionData = JsonUtility.FromJson<DIRECTION_SEQ_DATA>(jsonData);
            m_DicDirectionSeq.Add(directionData.INDEX, directionData);
        }
    }

    /// <summary>
    /// Fills m_ListSelect in file order. Unlike the keyed tables, repeated codes are allowed, and
    /// UpdateDistractor relies on this order when picking the first jump row.
    /// </summary>
    private void LoadSelect()
    {
        m_DicEpisode.Clear();

        TextAsset TextAsset = SingletonGameObject<ResourceManager>.Instance.LoadBundleResource<TextAsset>(kBUNDLE_NAME.Scripts, "Scripts/SELECT.json");
        JSONArray jsonArray = JSON.Parse(TextAsset.text).AsArray;
        int nCount = jsonArray.Count;

        for (int i = 0; i < nCount; i++)
        {
            string jsonData = jsonArray[i].ToString();
            SELECT_DATA directionData = JsonUtility.FromJson<SELECT_DATA>(jsonData);
            m_ListSelect.Add(directionData);
        }
    }

    /// <summary>
    /// Keyed by CRITICAL_CODE, which lines reference through SELECT_CRITICAL_TYPE. A repeated code
    /// makes Dictionary.Add throw.
    /// </summary>
    private void LoadSelectCritical()
    {
        m_DicSelectCritical.Clear();

        TextAsset TextAsset = SingletonGameObject<ResourceManager>.Instance.LoadBundleResource<TextAsset>(kBUNDLE_NAME.Scripts, "Scripts/SELECT_CRITICAL.json");
        JSONArray jsonArray = JSON.Parse(TextAsset.text).AsArray;
        int nCount = jsonArray.Count;

        for (int i = 0; i < nCount; i++)
        {
            string jsonData = jsonArray[i].ToString();
            SELECT_CRITICAL_DATA data = JsonUtility.FromJson<SELECT_CRITICAL_DATA>(jsonData);
            m_DicSelectCritical.Add(data.CRITICAL_CODE, data);
        }
    }

    private bool LoadEpisode()
    {
        m_nIndex = 0;
        m_nScriptType = 0;
        DisableEffectProgress();

        DIRECTION_SEQ_DATA directionSeq = null;
        // Character-specific types take the first row, in dictionary enumeration order, whose
        // CHAR_CODE equals m_nSpinOffCharCode and whose type matches. m_nEpisodeIndex is then
        // replaced by that row's INDEX.
        if (m_PreparedEpisodeType == kEPISODE_TYPE.Patrol
            || m_PreparedEpisodeType == kEPISODE_TYPE.Precaution
            || m_PreparedEpisodeType == kEPISODE_TYPE.Memory_01
            || m_PreparedEpisodeType == kEPISODE_TYPE.Memory_02
            || m_PreparedEpisodeType == kEPISODE_TYPE.Ending
            || m_PreparedEpisodeType == kEPISODE_TYPE.Gift)
        {
            var enumerator = m_DicDirectionSeq.GetEnumerator();
            while (enumerator.MoveNext())
            {
                DIRECTION_SEQ_DATA data = enumerator.Current.Value;
                if (data.CHAR_CODE != m_nSpinOffCharCode)
                {
                    continue;
                }

                kEPISODE_TYPE type = data.EP_TYPE.Parse<kEPISODE_TYPE>();
                if (type != m_PreparedEpisodeType)
                {
                    continue;
                }

                m_nEpisodeIndex = data.INDEX;
                directionSeq = data;
                break;
            }
        }
        else if (m_PreparedEpisodeType == kEPISODE_TYPE.TrueEnding)
        {
            // TrueEnding ignores the character code and takes the first row of that type.
            var enumerator = m_DicDirectionSeq.GetEnumerator();
            while (enumerator.MoveNext())
            {
                DIRECTION_SEQ_DATA data = enumerator.Current.Value;
                kEPISODE_TYPE type = data.EP_TYPE.Parse<kEPISODE_TYPE>();
                if (type != m_PreparedEpisodeType)
                {
                    continue;
                }

                m_nEpisodeIndex = data.INDEX;
                directionSeq = data;
                break;
            }
        }
        else
        {
            // All other types use m_nEpisodeIndex directly as the key.
            if (m_DicDirectionSeq.TryGetValue(m_nEpisodeIndex, out directionSeq) == false)
            {
                return false;
            }
        }

        if (directionSeq == null)
        {
            return false;
        }

        // 지문 파일 불러오기 
        m_DicEpisode.Clear();
        // The path comes from the row; for example, a DIRECTION_FILE of ABC gives
        // Scripts/ABC.json. Lines are keyed by INDEX, and a duplicate INDEX throws.
        string path = "Scripts/" + directionSeq.DIRECTION_FILE + ".json";

        TextAsset TextAsset = SingletonGameObject<ResourceManager>.Instance.LoadBundleResource<TextAsset>(kBUNDLE_NAME.Scripts, path);
        JSONArray jsonArray = JSON.Parse(TextAsset.text).AsArray;
        int nCount = jsonArray.Count;

        for (int i = 0; i < nCount; i++)
        {
            string jsonData = jsonArray[i].ToString();
            EPISODE_DATA episodeData = JsonUtility.FromJson<EPISODE_DATA>(jsonData);
            m_DicEpisode.Add(episodeData.INDEX, episodeData);
        }

        TextAsset = null;
        jsonArray = null;

        // 스크립트 파일 불러오기 
        m_DicScript.Clear();

        // Dialogue text always comes from the English folder. Its INDEX values must match the line
        // indices in m_DicEpisode, since both are read with m_nIndex.
        string resourceName = string.Format("Scripts/English/{0}", directionSeq.SCRIPT_FILE);
        TextAsset = SingletonGameObject<ResourceManager>.Instance.LoadBundleResource<TextAsset>(kBUNDLE_NAME.Scripts, resourceName + ".json");
        jsonArray = JSON.Parse(TextAsset.text).AsArray;
        nCount = jsonArray.Count;

        for (int i = 0; i < nCount; i++)
        {
            string jsonData = jsonArray[i].ToString();
            SCRIPT_DATA scriptData = JsonUtility.FromJson<SCRIPT_DATA>(jsonData);
            m_DicScript.Add(scriptData.INDEX, scriptData);
        }

        TextAsset = null;
        jsonArray = null;

        return true;
    }

    /// <summary>
    /// Ends the script and reports the outcome. State None stops Update at once, while the server
    /// callbacks raise FinishedEpisode later. Gift and memory types only claim their reward item,
    /// or finish directly when no item was built.
    /// </summary>
    public void Skip()
    {
        m_State = kSTATE.None;
        
        if (m_PreparedEpisodeType == kEPISODE_TYPE.Gift || m_PreparedEpisodeType == kEPISODE_TYPE.Memory_01 || m_PreparedEpisodeType == kEPISODE_TYPE.Memory_02)
        {
            if (m_RewardItemData != null)
            {
                SingletonObject<NetworkManager>.Instance.ReqObtainItem(m_nRewardCode, m_RewardItemData, () =>
                {
                    Notify(kNOTIFY.FinishedEpisode);
                });
            }
            else
            {
                Notify(kNOTIFY.FinishedEpisode);
            }

            return;
        }

        DIRECTION_SEQ_DATA directionData;
        // Other types report only when the episode index has a direction row. Otherwise nothing is
        // sent and FinishedEpisode is not raised here.
        if (m_DicDirectionSeq.TryGetValue(m_nEpisodeIndex, out directionData))
        {
            // Completing a patrol or precaution episode adds the configured appeal value to the
            // spin-off character before the report is built.
            if (m_PreparedEpisodeType == kEPISODE_TYPE.Patrol)
            {
                int rate = SingletonObject<DataManager>.Instance.GetIValue(kIVALUE_PATROL_APPEAL);
                AddPreferenceDegree(m_nSpinOffCharCode, rate);
            }
            else if (m_PreparedEpisodeType == kEPISODE_TYPE.Precaution)
            {
                int rate = SingletonObject<DataManager>.Instance.GetIValue(kIVALUE_PRECAUTION_APPEAL);
                AddPreferenceDegree(m_nSpinOffCharCode, rate);
            }
            // A failed Critical episode falls through to the generic ReqFinishedEpisode branch
            // below.
            if (m_bSuccessCritical && m_PreparedEpisodeType == kEPISODE_TYPE.Critical)
            {
                SingletonObject<NetworkManager>.Instance.ReqFinishedCritical(m_nEpisodeIndex, m_DicOfPreferenceDegree, m_nObjectToBeUsed, m_nRewardCode, m_RewardItemData, () =>
                {
                    SingletonObject<DataManager>.Instance.AddCriticalEpisode(m_nEpisodeIndex);
                    Notify(kNOTIFY.FinishedEpisode);
                });

                // Finds this episode's position among the first three Critical rows and reports
                // the matching achievement. For example, if it is the second Critical row,
                // GetCriticalIndex(2) matches and FinishedCritical2 is reported. This runs right
                // after sending the request, not in its callback.
                for (int i = 1; i <= 3; i++)
                {
                    if (directionData.INDEX != GetCriticalIndex(i))
                    {
                        continue;
                    }

                    switch (i)
                    {
                        case 1: SingletonObject<AchievementManager>.Instance.ReportProgress(kACHIEVEMENT.FinishedCritical1, null); break;
                        case 2: SingletonObject<AchievementManager>.Instance.ReportProgress(kACHIEVEMENT.FinishedCritical2, null); break;
                        case 3: SingletonObject<AchievementManager>.Instance.ReportProgress(kACHIEVEMENT.FinishedCritical3, null); break;
                    }

                    break;
                }
            }
            else if (m_PreparedEpisodeType == kEPISODE_TYPE.Ending)
            {
                // The ending callback starts a new round, clears collected gifts and shows the
                // finished-ending screen. It does not raise FinishedEpisode.
                SingletonObject<NetworkManager>.Instance.ReqFinishedEnding(m_nEpisodeIndex, m_nRewardCode, m_RewardItemData, () =>
                {
                    SingletonObject<DataManager>.Instance.ROUND_OF_EPISODE++;
                    SingletonObject<DataManager>.Instance.GetGameData().GIFTS.Clear();
                    GameManager.Instance.Hide<UIAsset>();
                    GameManager.Instance.Hide<UITalkBox>();
                    GameManager.Instance.Hide<UICharacter>();
                    GameManager.Instance.Push<UIFinishedEnding>(kPREFAB_UI_FINISHED_ENDING, null);
                });
            }
            else
            {
                // Rows with MAIN equal to 1 are reported with index 0; all others use the episode
                // index.
                int nMainEpisodeIndex = directionData.MAIN == 1 ? 0 : m_nEpisodeIndex;
                SingletonObject<NetworkManager>.Instance.ReqFinishedEpisode(nMainEpisodeIndex, m_DicOfPreferenceDegree, m_nObjectToBeUsed, m_nRewardCode, m_RewardItemData, () =>
                    {
                        Notify(kNOTIFY.FinishedEpisode);
                    });
            }
        }
    }

    /// <summary>
    /// Fast-forwards until a line opens a choice screen, passing _skipToDistractor on to the screen
    /// effect UI. The state only becomes SelectDistractor inside the screen-effect callback,
    /// through UpdateCriticalState or UpdateDistractor. If the script ends first, Skip reports the
    /// result.
    /// </summary>
    public void SkipToDistractor()
    {
        while (m_State != kSTATE.SelectDistractor)
        {
            if (MoveToNext(true, true) == false)
            {
                Skip();
                break;
            }
        }
    }

    /// <summary>
    /// Marks the talk effect busy and shows the text for the current m_nIndex; a missing text shows
    /// an empty string.
    /// </summary>
    private void UpdateTalkBox(int _nameCode)
    {
        m_bTalkEffect = true;
        UITalkBox talkBox = GameManager.Instance.GetObject<UITalkBox>();
        talkBox.UpdateUI(_nameCode, GetScript(m_nIndex));
    }

    /// <summary>
    /// Null, empty or "0" leaves the current background unchanged.
    /// </summary>
    private void UpdateBG(string _bgName)
    {
        if (string.IsNullOrEmpty(_bgName) || string.Equals(_bgName, "0"))
        {
            return;
        }

        UIBackground background = GameManager.Instance.GetObject<UIBackground>();
        background.UpdateUI(_bgName);
    }

    private void UpdateCharacter(EPISODE_DATA _data)
    {
        // A non-zero STANDING_EFFECT keeps input blocked until EndCharacterEffect.
        m_bCharacterEffect = _data.STANDING_EFFECT == 0 ? false : true;
        UICharacter main = GameManager.Instance.GetObject<UICharacter>();
        main.UpdateUI(_data);
    }

    /// <summary>
    /// A value of 0 hides the screen effect and runs the callback at once with both flags true, so
    /// direction and text play immediately. Any other value marks the effect busy and leaves
    /// UIScreenEffect to invoke the callback with its own flags.
    /// </summary>
    private void UpdateScreenEffect(int _screenEffect, bool _skipToDistractor, Action<bool, bool> _callback)
    {
        if (_screenEffect == 0)
        {
            GameManager.Instance.Hide<UIScreenEffect>();
            _callback.Invoke(true, true);
            return;
        }

        m_bScreenEffect = true;
        UIScreenEffect screenEffect = GameManager.Instance.GetObject<UIScreenEffect>();
        screenEffect.UpdateUI(_screenEffect, _skipToDistractor, _callback);
    }

    /// <summary>
    /// An empty name hides the animation effect. Otherwise the effect plays and blocks input until
    /// EndAnimationEffect.
    /// </summary>
    private void UpdateAnimationEffect(string _aniEffect)
    {
        UIAnimationEffect AniEffect = GameManager.Instance.GetObject<UIAnimationEffect>();
        if (string.IsNullOrEmpty(_aniEffect) == false)
        {
            m_bAniEffect = true;
            AniEffect.UpdateUI(_aniEffect);
        }
        else
        {
            AniEffect.Hide();
        }
    }

    private void UpdateDistractor(int _selectType)
    {
        if (_selectType == 0)
        {
            return;
        }

        List<SELECT_DATA> listSelect = m_ListSelect.FindAll((SELECT_DATA select) =>
       {
           return select.SELECT_CODE == _selectType;
       });

        int nCount = listSelect.Count;
        for (int i = 0; i < nCount; i++)
        {
            SELECT_DATA selectData = listSelect[i];
            if (selectData.INDEX != 0)
            {
                continue;
            }

            // Kept even when no jump happens, so the code goes out with the finish request.
            m_nObjectToBeUsed = selectData.SELECT_CODE;
            if (SingletonObject<DataManager>.Instance.HasItem(m_nObjectToBeUsed, 1))
            {
                SELECT_DATA nextSelect = listSelect.Find((SELECT_DATA match) =>
                {
                    return !(match.INDEX == 0);
                });

                MoveToNext(nextSelect.INDEX);
                return;
            }
            else
            {
                UIAnimationEffect AniEffect = GameManager.Instance.GetObject<UIAnimationEffect>();
                AniEffect.UpdateUI(m_nObjectToBeUsed);
                break;
            }
        }

        UIDistractor selectDistractor = GameManager.Instance.GetObject<UIDistractor>();
        selectDistractor.UpdateUI(listSelect);

        m_State = kSTATE.SelectDistractor;
    }

    /// <summary>
    /// Builds the reward item from m_nRewardCode and pushes the reward popup, returning true so
    /// Update stops for this tap. It returns false when there is no code or no obtainable object
    /// data, letting Update continue to the next end step.
    /// </summary>
    private bool UpdateRewardItem()
    {
        if (m_nRewardCode == 0)
        {
            return false;
        }

        OBJECT_DATA objData = SingletonObject<DataManager>.Instance.GetObtainObjectData(m_nRewardCode);
        if (objData == null)
        {
            return false;
        }

        // Object codes 9100 through 9110 all take their item and quantity from the random data
        // stored under 9110. Every other code gives one of itself.
        if ((9100 <= objData.CODE) && (objData.CODE <= 9110))
        {
            OBJECT_RAND_DATA objRand = SingletonObject<DataManager>.Instance.GetObjectRandData(9110);
            m_RewardItemData = new ITEM_DATA();
            m_RewardItemData.ITEM_CODE = objRand.ITEM_CODE;
            m_RewardItemData.QTY = objRand.QTY;
        }
        else
        {
            m_RewardItemData = new ITEM_DATA();
            m_RewardItemData.ITEM_CODE = objData.CODE;
            m_RewardItemData.QTY = 1;
        }
        
        GameManager.Instance.Push<UIHallwayReward>(kPREFAB_UI_HALL_WAY_REWARD, null);

        UIHallwayReward main = GameManager.Instance.GetObject<UIHallwayReward>();
        main.UpdateUI(m_RewardItemData);
        return true;
    }

    /// <summary>
    /// Looks up the critical choice for the line. When found, it updates the critical screen if
    /// that screen exists and sets SelectDistractor, so input stops until GoodClothes or BadClothes
    /// arrives. Unknown codes are ignored.
    /// </summary>
    private void UpdateCriticalState(int _selectType)
    {
        if (_selectType == 0)
        {
            return;
        }

        SELECT_CRITICAL_DATA data;
        if (m_DicSelectCritical.TryGetValue(_selectType, out data))
        {
            if (GameManager.Instance.TryGetObject<UICriticalSituation>(out UICriticalSituation _situation))
            {
                _situation.UpdateUI(data);
            }

            m_State = kSTATE.SelectDistractor;
        }
        else
        {
            return;
        }
    }

    /// <summary>
    /// 다음 대사로 넘어가는 함수 
    /// </summary>
    /// <param name="_autoIncreaseIndex">인덱스를 자동으로 증가하는지 여부 </param>
    /// <param name="_skipToDistractor">방해꾼 화면까지 스킵할지 여부</param>
    public bool MoveToNext(bool _autoIncreaseIndex = true, bool _skipToDistractor = false)
    {
        // Returns true when the line exists, even though its effects run later in the
        // screen-effect callback. It returns false at the end of the script, which Update and
        // SkipToDistractor treat as finished. With _autoIncreaseIndex false, the current line is
        // replayed.
        EPISODE_DATA data;
        if (_autoIncreaseIndex)
        {
            m_nIndex++;
        }

        if (m_DicEpisode.TryGetValue(m_nIndex, out data))
        {
            // Inside a branch entered through MoveToNext(int), a line tagged with a different
            // non-zero SCRIPT_TYPE belongs to another branch and is skipped by recursion. A line
            // with type 0 ends the branch and returns to Episode. Example: in branch type 2, lines
            // typed 3 are skipped and the next line typed 0 resumes the main story.
            if (m_State == kSTATE.Distractor)
            {
                if (m_nScriptType != data.SCRIPT_TYPE)
                {
                    if (data.SCRIPT_TYPE != 0)
                    {
                        MoveToNext();
                        return true;
                    }
                    else
                    {
                        m_nScriptType = 0;
                        m_State = kSTATE.Episode;
                    }
                }
            }

            // Text and direction are gated separately by the callback flags, so the screen-effect
            // UI decides whether each one plays.
            UpdateScreenEffect(data.SCREEN_EFFECT, _skipToDistractor, (_playDirection, _playTalk) =>
            {
                if (_playTalk)
                {
                    UpdateTalkBox(data.NAME_CODE);
                }

                if (_playDirection)
                {
                    // VIB is scaled by 1000 and truncated; for example, 0.25 gives 250.
                    SingletonObject<UtilManager>.Instance.Vibrator((long)(data.VIB * 1000f));

                    // A BGM value of "1" stops the music; anything else is passed to PlayBGM.
                    if (string.Equals(data.BGM, "1"))
                    {
                        SingletonGameObject<SoundManager>.Instance.StopBGM(true);
                    }
                    else
                    {
                        SingletonGameObject<SoundManager>.Instance.PlayBGM(data.BGM, true);
                    }

                    SingletonGameObject<SoundManager>.Instance.PlayEffect(data.SOUND, true);

                    UpdateBG(data.BG);
                    UpdateCharacter(data);
                    UpdateAnimationEffect(data.ANI_EFFECT);
                    // The critical and normal choice checks run after the visuals are updated.
                    // Either can change m_State to SelectDistractor or jump to another line.
                    UpdateCriticalState(data.SELECT_CRITICAL_TYPE);
                    UpdateDistractor(data.SELECT_TYPE);

                    // A zero REWARD keeps any earlier code, so the last non-zero reward reached is
                    // the one claimed.
                    if (data.REWARD != 0)
                    {
                        m_nRewardCode = data.REWARD;
                    }
                }
            });

            return true;
        }

        return false;
    }

    /// <summary>
    /// Jumps to a given line as a branch. It records the line's SCRIPT_TYPE, sets m_nIndex one
    /// below so the incrementing MoveToNext lands on it (40 becomes 39, then 40), and enters
    /// Distractor. An index not in the table is ignored.
    /// </summary>
    public void MoveToNext(int _index)
    {
        if (m_DicEpisode.TryGetValue(_index, out EPISODE_DATA data))
        {
            m_nScriptType = data.SCRIPT_TYPE;
        }
        else
        {
            return;
        }

        m_nIndex = _index - 1;
        m_State = kSTATE.Distractor;

        if (GameManager.Instance.IsActive<UIAnimationEffect>())
        {
            GameManager.Instance.Hide<UIAnimationEffect>();
        }

        MoveToNext(true);
    }

    /// <summary>
    /// Adds points to one character, or, with code 0, to every value of kCHAR_CODE through
    /// recursion. A zero amount does nothing. For example, adding 5 twice to code 3 leaves 10.
    /// </summary>
    public void AddPreferenceDegree(int _chrCode, int _value)
    {
        if (_value == 0)
        {
            return;
        }

        if (_chrCode == 0)
        {
            Array arrCode = Enum.GetValues(typeof(kCHAR_CODE));
            int nLength = arrCode.Length;

            for (int i = 0; i < nLength; i++)
            {
                int nValue = (int)arrCode.GetValue(i);
                AddPreferenceDegree(nValue, _value);
            }
        }
        else if (m_DicOfPreferenceDegree.ContainsKey(_chrCode))
        {
            m_DicOfPreferenceDegree[_chrCode] += _value;
        }
        else
        {
            m_DicOfPreferenceDegree.Add(_chrCode, _value);
        }
    }

    public EPISODE_DATA GetEpisodeData(int _index)
    {
        if (m_DicEpisode.TryGetValue(_index, out EPISODE_DATA data))
        {
            return data;
        }
        else
        {
            return null;
        }
    }

    public string GetScript(int _index)
    {
        if (m_DicScript.TryGetValue(_index, out SCRIPT_DATA data))
        {
            return data.SCRIPT;
        }
        else
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// 0 maps to None, a known index to its parsed EP_TYPE, and any other index to Ending.
    /// </summary>
    public kEPISODE_TYPE GetEpisodeType(int _index)
    {
        if (_index == 0)
        {
            return kEPISODE_TYPE.None;
        }
        else if (m_DicDirectionSeq.TryGetValue(_index, out DIRECTION_SEQ_DATA item))
        {
            return item.EP_TYPE.Parse<kEPISODE_TYPE>();
        }
        else
        {
            return kEPISODE_TYPE.Ending;
        }
    }

    public int GetCurrentIndex()
    {
        return m_nEpisodeIndex;
    }

    public kEPISODE_TYPE GetCurrentType()
    {
        return m_PreparedEpisodeType;
    }

    /// <summary>
    /// Returns the INDEX of the first Episode, Critical, Patrol or Precaution row, in enumeration
    /// order, whose INDEX is greater than _index, or 1 when none is found. The break leaves only
    /// the switch, so the loop keeps searching.
    /// </summary>
    public int GetNextEpisodeIndex(int _index)
    {
        var enumerator = m_DicDirectionSeq.GetEnumerator();
        while (enumerator.MoveNext())
        {
            DIRECTION_SEQ_DATA data = enumerator.Current.Value;
            kEPISODE_TYPE type = GetEpisodeType(data.INDEX);
            switch (type)
            {
                case kEPISODE_TYPE.Episode:
                case kEPISODE_TYPE.Critical:
                case kEPISODE_TYPE.Patrol:
                case kEPISODE_TYPE.Precaution:
                    {
                        int nNextIndex = data.INDEX;
                        if (_index >= nNextIndex)
                        {
                            break;
                        }

                        return nNextIndex;
                    }
            }
        }

        return 1;
    }

    /// <summary>
    /// Returns the first row for the character whose EP_TYPE equals the given type as an int, or 0
    /// when none matches.
    /// </summary>
    public int GetEndingIndex(int _chrCode, kEPISODE_TYPE _type = kEPISODE_TYPE.Ending)
    {
        var enumerator = m_DicDirectionSeq.GetEnumerator();
        while (enumerator.MoveNext())
        {
            DIRECTION_SEQ_DATA data = enumerator.Current.Value;
            if (data.CHAR_CODE != _chrCode)
            {
                continue;
            }

            if (data.EP_TYPE != (int)_type)
            {
                continue;
            }

            return data.INDEX;
        }

        return 0;
    }

    /// <summary>
    /// 치명적 에피소드 번호 구하기 
    /// </summary>
    /// <param name="_n">=Critical Episode 숫자</param>
    public int GetCriticalIndex(int _n)
    {
        // Counts Critical rows in enumeration order and returns the INDEX of the _n-th one; for
        // example, _n = 3 returns the third. A value of 0 or less, or more than the number of
        // Critical rows, returns 0.
        var enumerator = m_DicDirectionSeq.GetEnumerator();
        while (enumerator.MoveNext())
        {
            DIRECTION_SEQ_DATA data = enumerator.Current.Value;
            if (data.EP_TYPE != (int)kEPISODE_TYPE.Critical)
            {
                continue;
            }

            if (--_n == 0)
            {
                return data.INDEX;
            }
        }

        return 0;
    }

    /// <summary>
    /// Uses the current line's SELECT_CRITICAL_TYPE, so m_nIndex must still point at the line that
    /// opened the critical choice. Returns null when the code is not in the table.
    /// </summary>
    private SELECT_CRITICAL_DATA GetCriticalSelectData()
    {
        SELECT_CRITICAL_DATA data;
        int nSelectCode = GetEpisodeData(m_nIndex).SELECT_CRITICAL_TYPE;
        if (m_DicSelectCritical.TryGetValue(nSelectCode, out data))
        {
            return data;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// True while any of the four effect flags is set.
    /// </summary>
    private bool IsEffectProgress()
    {
        if (m_bCharacterEffect)
        {
            return true;
        }

        if (m_bScreenEffect)
        {
            return true;
        }

        if (m_bTalkEffect)
        {
            return true;
        }

        if (m_bAniEffect)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// LoadEpisode calls this so no flag left from a previous episode blocks the first line.
    /// </summary>
    private void DisableEffectProgress()
    {
        m_bCharacterEffect = false;
        m_bScreenEffect = false;
        m_bTalkEffect = false;
        m_bAniEffect = false;
    }

    /// <summary>
    /// Any state other than None counts as playing, including a waiting choice screen.
    /// </summary>
    public bool IsPlay()
    {
        return m_State != kSTATE.None;
    }

    /// <summary>
    /// True if any Ending row for the character has an ENDING_VALUE no greater than the given
    /// preference. For example, ENDING_VALUE 100 is met by 120 points but not by 80.
    /// </summary>
    public bool IsEndingCondition(int _charCode, int _hasPreferenceDegree)
    {
        var enumerator = m_DicDirectionSeq.GetEnumerator();
        while (enumerator.MoveNext())
        {
            DIRECTION_SEQ_DATA data = enumerator.Current.Value;

            kEPISODE_TYPE type = data.EP_TYPE.Parse<kEPISODE_TYPE>();
            if (type != kEPISODE_TYPE.Ending)
            {
                continue;
            }

            if (data.CHAR_CODE != _charCode)
            {
                continue;
            }

            if (data.ENDING_VALUE > _hasPreferenceDegree)
            {
                continue;
            }

            return true;
        }

        return false;
    }

    public DIRECTION_SEQ_DATA GetDirectionSeqData(int _index)
    {
        if (m_DicDirectionSeq.TryGetValue(_index, out var value))
        {
            return value;
        }

        return null;
    }

    public int GetCurrentScriptIndex()
    {
        return m_nIndex;
    }

    public bool IsAuto()
    {
        return m_bAutoEnter;
    }

    public bool IsFastAuto()
    {
        return m_bFastAuto;
    }

    /// <summary>
    /// Main-story types return 0. Others repeat LoadEpisode's search by spin-off character and type
    /// and return the matching row's INDEX, or 0 when none matches.
    /// </summary>
    public int GetCurrentSpinOffIndex()
    {
        if (m_PreparedEpisodeType == kEPISODE_TYPE.None ||
            m_PreparedEpisodeType == kEPISODE_TYPE.Prologue ||
            m_PreparedEpisodeType == kEPISODE_TYPE.Episode ||
            m_PreparedEpisodeType == kEPISODE_TYPE.Critical
            )
        {
            return 0;
        }

        var enumerator = m_DicDirectionSeq.GetEnumerator();
        while (enumerator.MoveNext())
        {
            DIRECTION_SEQ_DATA data = enumerator.Current.Value;
            if (data.CHAR_CODE != m_nSpinOffCharCode)
            {
                continue;
            }

            kEPISODE_TYPE type = data.EP_TYPE.Parse<kEPISODE_TYPE>();
            if (type != m_PreparedEpisodeType)
            {
                continue;
            }

            return data.INDEX;
        }

        return 0;
    }

    /// <summary>
    /// Sends the true-ending request with the reward item. When the game data's TRUE_ENDING then
    /// equals 2, the game restarts through the Initialization object; otherwise the episode
    /// finishes normally.
    /// </summary>
    private void FinishTrueEnding()
    {
        SingletonObject<NetworkManager>.Instance.ReqEnableTrueEnding(m_RewardItemData, () =>
        {
            if (SingletonObject<DataManager>.Instance.GetGameData().TRUE_ENDING == 2)
            {
                Initialization init = SingletonObject<UtilManager>.Instance.FindObject<Initialization>(kTAG.Initialization.ToString());
                init.RestartGame();
            }
            else
            {
                Notify(kNOTIFY.FinishedEpisode);
            }
        });
    }

    /// <summary>
    /// Returns the current episode row's direction file name, or an empty string when no row
    /// exists.
    /// </summary>
    public string GetCurrentEpisodeName()
    {
        DIRECTION_SEQ_DATA data = GetDirectionSeqData(m_nEpisodeIndex);

        return data == null ? string.Empty : data.DIRECTION_FILE;
    }

    /// <summary>
    /// Returns the SELECT_TYPE of the current line, or 0 when the line is missing.
    /// </summary>
    public int GetCurrentSelectCode()
    {
        if (m_DicEpisode.TryGetValue(m_nIndex, out var data) == false)
        {
            return 0;
        }

        return data.SELECT_TYPE;
    }

    public DIRECTION_SEQ_DATA GetCurrentDirectionSeqData()
    {
        if (m_DicDirectionSeq.TryGetValue(m_nEpisodeIndex, out var data) == false)
        {
            return null;
        }

        return data;
    }

}
