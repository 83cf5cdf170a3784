/*
 * Runs the lobby screen. The screen slides a root transform sideways between three areas: Wardrobe
 * at the right limit, Lobby at x = 0 and Map at the left limit. Movement comes from a finger drag
 * or from the arrow buttons. Update reads the shared drag and auto-move fields every frame, and
 * UpdateNavigator is the single place that changes the area, the arrow buttons and the glide
 * target. Other screens drive the lobby through Notify, which covers blackout, spin-off selection,
 * badges and attendance. Initialization pushes the character and wardrobe child screens and ends
 * hidden, so Show must be called before the lobby refreshes its buttons and runs the tutorial or
 * attendance checks.
 */
using System;
using System.Collections.Generic;
using Bratara;
using UnityEngine;
using UnityEngine.UI;

public sealed class UILobby : H5Layer
{
    /// <summary>
    /// Identifies the three horizontal areas. None is never stored as the current area; the drag
    /// code uses it only to mean that a move does not switch areas.
    /// </summary>
    public enum kSCENE_TYPE
    {
        None,
        Wardrobe,
        Lobby,
        Map,
    }

    /// <summary>
    /// Lists the messages accepted by Notify. SelectedPlaySpinOff, SelectedMemory1 and
    /// SelectedMemory2 share one handler, which uses the value to pick the episode.
    /// </summary>
    public enum kNOTIFY
    {
        AttendanceCheck,
        ShowLobbyScene,
        EnableBlackOut,
        DisableBlackOut,
        CancelSpinOff,
        ChangeSpinOffChar,
        SelectedPlaySpinOff,
        ShowCriticalWardrobe,
        SelectedMemory1,
        SelectedMemory2,
        CancelMemory,
        RefreshPreferenceDegree,
        UpdateParticleSystem,
        ShowAutoNotice,
        InitHallWay,
        CheckNewMail,
    }

    #region Container
    [SerializeField]
    private UITexture       m_TextureBG;
    [SerializeField]
    private Transform       m_TransRoot;
    [SerializeField]
    private UISprite        m_SpriteOfEpisodeBtn;
    [SerializeField]
    private List<GameObject> m_ListOfEpisodeType;
    [SerializeField]
    private UILabel         m_LabelOfEpisodeNo;
    [SerializeField]
    private UILabel         m_LabelBtnLeft;
    [SerializeField]
    private UILabel         m_LabelBtnRight;
    [SerializeField]
    private GameObject      m_RootOfBlackOut;
    [SerializeField]
    private GameObject      m_RootOfGoBackCriticalBtn;
    [SerializeField]
    private GameObject      m_RootOfButtons;
    [SerializeField]
    private UISpinOffMap    m_SpinOffMap;
    [SerializeField]
    private UIEpisodeProgress m_EpisodeProgress;
    [SerializeField]
    private UISprite        m_SpriteOfHallwayNew;
    [SerializeField]
    private UISprite        m_SpriteOfMailNew;
    #endregion Container. Don't edit this line.

    private Camera          m_Camera;
    /// <summary>
    /// Holds the pointer position from the previous frame of a drag, used to compute the per-frame
    /// delta.
    /// </summary>
    private Vector3         m_vPrevTouchPos;
    /// <summary>
    /// Holds the transform being dragged. It is non-null only between a valid press and the release
    /// or an area switch, and while it is set Update skips auto-move.
    /// </summary>
    private Transform       m_RootTouchTransform;
    /// <summary>
    /// Holds the x position that auto-move glides m_TransRoot toward. UpdateNavigator sets it to 0,
    /// kMIN_ROOT_POS_X or kMAX_ROOT_POS_X.
    /// </summary>
    private float           m_fTargetPosX;
    private bool            m_bAutoMove;
    /// <summary>
    /// Starts at Lobby, so the first UpdateNavigator(Lobby) skips the area-change block and only
    /// sets the glide target.
    /// </summary>
    private kSCENE_TYPE     m_SceneType = kSCENE_TYPE.Lobby;

    /// <summary>
    /// Sets the left drag limit and the Map resting position. kMAX_ROOT_POS_X is the right limit
    /// and the Wardrobe resting position.
    /// </summary>
    [SerializeField]
    private float kMIN_ROOT_POS_X = -722.0f;
    [SerializeField]
    private float kMAX_ROOT_POS_X = 377.0f;
    /// <summary>
    /// Accumulates frame time so that CheckHallwayTime queries the quest timer about once per
    /// second.
    /// </summary>
    private float m_fHallwayCheckTick;

    private static Action me;

    #region Basic
    /// <summary>
    /// Removes the two child screens that Initialization pushed under m_TransRoot.
    /// </summary>
    public override void DisposeObject ()
    {
        SingletonGameObject<GameManager>.Instance.Pop<UILobbyCharacter>();
        SingletonGameObject<GameManager>.Instance.Pop<UIWardrobe>();
    }

    public override void Initialization ()
    {
        base.Initialization ();
        EscapeEvent = true;
        // Clears any pending quest reminder at start-up, because the app is in the foreground.
        UnRegistLocalPush();

        m_Camera = SingletonObject<UtilManager>.Instance.FindObject<Camera>(kTAG.MainCamera.ToString());
        m_vPrevTouchPos = Vector3.zero;
        m_RootTouchTransform = null;
        m_fTargetPosX = 0.0f;
        m_bAutoMove = false;

        SingletonGameObject<GameManager>.Instance.Push<UILobbyCharacter>(Constants.kPREFAB_UI_LOBBY_CHARACTER, m_TransRoot);
        SingletonGameObject<GameManager>.Instance.Push<UIWardrobe>(Constants.kPREFAB_UI_LOBBY_WARDROBE, m_TransRoot);

        m_LabelBtnLeft.text = SingletonGameObject<TextManager>.Instance.GetText(600068);
        m_LabelBtnRight.text = SingletonGameObject<TextManager>.Instance.GetText(600069);

        // Registers the quest reminder when the app loses focus and removes it when focus returns,
        // so the local notification exists only while the app is in the background.
        SingletonGameObject<GameManager>.Instance.AddApplicationFocusEvent(delegate (bool _focus) 
        {
            if (_focus)
                UnRegistLocalPush();
            else
                RegistLocalPush();
        });

        // Leaves the lobby hidden until something calls Show.
        Hide();
    }

    /// <summary>
    /// Back key or escape: asks for quit confirmation. Confirming registers the reminder before
    /// Application.Quit. If no UIPopup can be obtained, nothing is shown.
    /// </summary>
    public override void OnEscapeEvent ()
    {
        SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_01, false);

        UIPopup t_popup;
        if (SingletonGameObject<GameManager>.Instance.TryGetObject<UIPopup>(out t_popup))
        {
            t_popup.UpdateUI(600222);
            t_popup.UpdateConfirmBtn(true, delegate()
                {
                    RegistLocalPush();
                    Application.Quit();
                }, 600001);
            t_popup.UpdateCancelBtn(true, null, 600002);
            t_popup.Show();
        }
    }
        
    /// <summary>
    /// Refreshes every lobby element each time the screen appears, then decides between tutorial
    /// and attendance.
    /// </summary>
    public override void Show ()
    {
        base.Show ();

        SingletonGameObject<SoundManager>.Instance.PlayBGM("LOBBY", true);
        SingletonGameObject<GameManager>.Instance.Notify<UIAsset>(UIAsset.kNOTIFY.ShowLobby);
        m_RootOfGoBackCriticalBtn.SetActive(false);
        Notify(kNOTIFY.DisableBlackOut);
        Notify(kNOTIFY.CheckNewMail);

        UpdateEpisodeButton();
        m_SpinOffMap.UpdateUI();
        m_EpisodeProgress.UpdateUI();

        // A non-zero attendance date marks the tutorial as done, so a player with an attendance
        // record never gets the tutorial.
        if (SingletonObject<DataManager>.Instance.GetGameData().ATTENDANCE_DT != 0)
            SingletonObject<PreferenceManager>.Instance.SaveInt(kLOCAL_DATA.Tutorial, 1);

        // If the tutorial key exists, only the attendance check runs. If not, and this is not an
        // iOS review build, a player with no endings gets the tutorial and any other player is
        // marked done. In an iOS review build the key is not saved here, so the attendance check
        // is skipped.
        if (SingletonObject<PreferenceManager>.Instance.HasKey(kLOCAL_DATA.Tutorial))
        {
            if (SingletonObject<DataManager>.Instance.IsNewAttendance())
                CheckAttendance();
        }
        else if (false == SingletonObject<DataManager>.Instance.IsReviewiOS())
        {
            if (SingletonObject<DataManager>.Instance.GetGameData().ENDING_LIST.Count == 0)
                SingletonGameObject<GameManager>.Instance.Push<UITutorial>(Constants.kPREFAB_UI_TUTORIAL, null);
            else
                SingletonObject<PreferenceManager>.Instance.SaveInt(kLOCAL_DATA.Tutorial, 1);
        }
    }

    public override void Hide ()
    {
        m_RootTouchTransform = null;
        base.Hide ();
    }

    public override void Notify(Enum _value)
    {
        // Converts the incoming enum to kNOTIFY. Values without a case below do nothing.
        var t_Value = ExtensionManager.Parse<kNOTIFY>(_value);
        switch (t_Value)
        {
            case kNOTIFY.AttendanceCheck:
                CheckAttendance();
                break;
            case kNOTIFY.ShowLobbyScene:
                ShowLobbyScene();
                break;
            case kNOTIFY.EnableBlackOut:
                m_RootOfBlackOut.SetActive(true);
                break;
            case kNOTIFY.DisableBlackOut:
                m_RootOfBlackOut.SetActive(false);
                break;
            case kNOTIFY.CancelSpinOff:
                CancelSpinOff();
                break;
            case kNOTIFY.ChangeSpinOffChar:
                ChangeSpinOffChar();
                break;
            case kNOTIFY.ShowCriticalWardrobe:
                ShowCriticalWardrobe();
                break;
            case kNOTIFY.SelectedPlaySpinOff:
            case kNOTIFY.SelectedMemory1:
            case kNOTIFY.SelectedMemory2:
                SelectedPlaySpinOff(t_Value);
                break;
            case kNOTIFY.CancelMemory:
                ResultGiveUpSpinOff();
                break;
            case kNOTIFY.RefreshPreferenceDegree:
                m_SpinOffMap.UpdateUI();
                break;
            case kNOTIFY.UpdateParticleSystem:
                m_SpinOffMap.UpdateParticle();
                break;
            case kNOTIFY.ShowAutoNotice:
                ShowAutoNotice();
                break;
            case kNOTIFY.InitHallWay:
                m_SpriteOfHallwayNew.enabled = false;
                break;
            case kNOTIFY.CheckNewMail:
                m_SpriteOfMailNew.enabled = SingletonObject<DataManager>.Instance.IsNewMail();
                break;
        }
    }
        
    /// <summary>
    /// Each frame runs the hallway timer first, even when no camera was found. Input then falls
    /// into exactly one of three exclusive modes: a new press, an ongoing drag, or auto-move.
    /// </summary>
    private void Update()
    {
        CheckHallwayTime();

        if (null == m_Camera)
            return;
        
        // A press starts a drag only if the blackout is off, the lobby is the top screen, and the
        // touch hit an object tagged InputTouchObject. The dragged transform is that object's own
        // transform.
        if (Input.GetMouseButtonDown(0))
        {
            if (m_RootOfBlackOut.activeSelf)
                return;

            if (false == SingletonGameObject<GameManager>.Instance.IsTop<UILobby>())
                return;

            var t_Touch = SingletonObject<UtilManager>.Instance.GetTouchObject(m_Camera, kTAG.InputTouchObject.ToString());
            if (null == t_Touch)
                return;
            
            m_RootTouchTransform = t_Touch.transform;

            m_vPrevTouchPos = Input.mousePosition;
        }
        else if (null != m_RootTouchTransform)
        {
            if (Input.GetMouseButton(0))
            {
                // Skips frames where the pointer did not move, so the previous position and the
                // area checks stay unchanged.
                if (m_vPrevTouchPos == Input.mousePosition)
                    return;

                // Moves the content with the finger. Moving the pointer 20 px right gives a
                // velocity x of -20, so the new x is the old x plus 20.
                var t_Velocity = m_vPrevTouchPos - Input.mousePosition;
                var t_Position = m_RootTouchTransform.localPosition;
                var t_ResultPos = t_Position.x - t_Velocity.x;

                // Clamps the candidate x to the serialized drag limits before any area test.
                if (t_ResultPos < kMIN_ROOT_POS_X)
                    t_ResultPos = kMIN_ROOT_POS_X;
                else if (t_ResultPos > kMAX_ROOT_POS_X)
                    t_ResultPos = kMAX_ROOT_POS_X;

                // Thresholds depend on the current area. From Lobby, passing 150 switches to
                // Wardrobe and going below -150 switches to Map. From Wardrobe, dropping below 180
                // returns to Lobby, and from Map, rising above -570 does. For example, dragging
                // the Lobby from 0 to 160 triggers Wardrobe, and auto-move then carries it to 377.
                var t_type = kSCENE_TYPE.None;
                if (m_SceneType == kSCENE_TYPE.Lobby)
                {
                    t_type = t_ResultPos > 150.0f ? kSCENE_TYPE.Wardrobe : t_ResultPos < -150.0f ? kSCENE_TYPE.Map : kSCENE_TYPE.None;
                }
                else if (m_SceneType == kSCENE_TYPE.Wardrobe)
                {
                    if (t_ResultPos < 180.0f)
                        t_type = kSCENE_TYPE.Lobby;
                }
                else if (m_SceneType == kSCENE_TYPE.Map)
                {
                    if(t_ResultPos > -570.0f)
                        t_type = kSCENE_TYPE.Lobby;
                }

                // With no switch, the clamped position is applied. With a switch, the drag ends
                // without applying that frame's position, and auto-move takes over from the next
                // frame.
                if (kSCENE_TYPE.None == t_type)
                {
                    m_RootTouchTransform.localPosition = new Vector3 (t_ResultPos, 0.0f);
                    m_vPrevTouchPos = Input.mousePosition;
                }
                else
                {
                    UpdateNavigator(t_type);
                    m_RootTouchTransform = null;
                }
            }
            else if (Input.GetMouseButtonUp (0))
            {
                // On release, snaps by the final x: above 180 goes to Wardrobe, below -360 goes to
                // Map, and anything else goes to Lobby. For example, releasing at -200 glides back
                // to 0.
                var Position = m_RootTouchTransform.localPosition;
                if (Position.x > 180.0f)
                    UpdateNavigator(kSCENE_TYPE.Wardrobe);
                else if (Position.x < -360.0f)
                    UpdateNavigator(kSCENE_TYPE.Map);
                else
                    UpdateNavigator(kSCENE_TYPE.Lobby);
                m_RootTouchTransform = null;
            }
        }
        else if (m_bAutoMove)
        {
            // Moves one tenth of the remaining distance per frame, without frame-time scaling.
            // Under 10 units it moves the whole remainder so it lands on the target. For example,
            // from 377 to 0 the first step is -37.7.
            var t_Distance = m_fTargetPosX - m_TransRoot.localPosition.x;
            var t_Velocity = Mathf.Abs(t_Distance) < 10.0f ? t_Distance : t_Distance / 10.0f;

            m_TransRoot.localPosition += new Vector3 (t_Velocity, 0.0f);

            // Stops auto-move once the root sits exactly on the target, which the whole-remainder
            // step above produces.
            if (m_fTargetPosX == m_TransRoot.localPosition.x)
                m_bAutoMove = false;
        }
    }

    private void ShowAutoNotice()
    {
        // Shows the notice only in round 1 and only when the next episode index is 2. The popup
        // has a confirm button and no cancel button.
        if (1 != SingletonObject<DataManager>.Instance.ROUND_OF_EPISODE)
            return;
        
        if (2 != SingletonObject<DataManager>.Instance.GetNextEpisodeIndex())
            return;

        var popup = SingletonGameObject<GameManager>.Instance.GetObject<UIPopup>();
        popup.UpdateUI(600249);
        popup.UpdateCancelBtn(false, null, 0);
        popup.UpdateConfirmBtn(true, null, 600001);
        popup.Show();
    }

    private void ShowLobbyScene()
    {
        // Outside review mode, if the next episode is number 5, 15 or 25, an upper-body popup is
        // shown. The lobby always ends centred on the Lobby area.
        if(false==SingletonObject<DataManager>.Instance.GetGameData().IS_REVIEW)
        {
            var t_EpIndex = SingletonObject<DataManager>.Instance.GetNextEpisodeIndex();
            var t_SeqData = SingletonGameObject<ScriptManager>.Instance.GetDirectionSeqData(t_EpIndex);

            if (null != t_SeqData)
            {
                if (t_SeqData.EPISODE_NO == 5 || t_SeqData.EPISODE_NO == 15 || t_SeqData.EPISODE_NO == 25)
                {
                    var t_Popup = SingletonGameObject<GameManager>.Instance.GetObject<UIUpperBodyPopup>();
                
                    t_Popup.UpdateUI (600026, 104);
                    t_Popup.UpdateReviewState();
                    t_Popup.Show();
                }
            }
        }
        
        UpdateNavigator(kSCENE_TYPE.Lobby);
    }

    /// <summary>
    /// The block below runs only when the area actually changes. The glide target and auto-move are
    /// set on every call, so calling with the current area re-centres it. For example, releasing a
    /// Lobby drag at x = 100 skips the block, targets 0 and glides back.
    /// </summary>
    private void UpdateNavigator(kSCENE_TYPE _type)
    {
        if (false == m_SceneType.Equals(_type))
        {
            bool showLeft = false;
            bool showRight = false;

            // Each area shows only the arrow buttons leading out of it. In Wardrobe the right
            // arrow gets text 600070 and in Map the left arrow does, while Lobby restores both
            // original labels.
            switch (_type)
            {
                case kSCENE_TYPE.Wardrobe:
                    showRight = true;
                    m_fTargetPosX = kMAX_ROOT_POS_X;
                    m_LabelBtnRight.text = SingletonGameObject<TextManager>.Instance.GetText(600070);
                    m_EpisodeProgress.CacheGameObject.SetActive(false);
                    break;

                case kSCENE_TYPE.Lobby:
                    showLeft = true;
                    showRight = true;
                    m_fTargetPosX = 0.0f;
                    SingletonGameObject<ScriptManager>.Instance.PrepareEpisode(0);
                    m_LabelBtnLeft.text = SingletonGameObject<TextManager>.Instance.GetText(600068);
                    m_LabelBtnRight.text = SingletonGameObject<TextManager>.Instance.GetText(600069);
                    m_EpisodeProgress.CacheGameObject.SetActive(true);
                    break;

                case kSCENE_TYPE.Map:
                    showLeft = true;
                    m_fTargetPosX = kMIN_ROOT_POS_X;
                    m_LabelBtnLeft.text = SingletonGameObject<TextManager>.Instance.GetText(600070);
                    break;
            }
            
            // The lobby's own button group is visible only in the Lobby area.
            var b_showLobbyBtns = (_type == kSCENE_TYPE.Lobby) ? true : false;
            m_RootOfButtons.SetActive(b_showLobbyBtns);
            m_LabelBtnLeft.cachedTransform.parent.gameObject.SetActive(showLeft);
            m_LabelBtnRight.cachedTransform.parent.gameObject.SetActive(showRight);

            // When moving to Wardrobe or Lobby with no script playing, this resets the prepared
            // episode and removes any spin-off monologue. m_SceneType still holds the previous
            // area here, because it is assigned only at the end of the block.
            if (_type != kSCENE_TYPE.Map && false==SingletonGameObject<ScriptManager>.Instance.IsPlay())
            {
                SingletonGameObject<ScriptManager>.Instance.PrepareEpisode(0);
                
                if (SingletonGameObject<GameManager>.Instance.HasKey<UIMonologue>())
                    SingletonGameObject<GameManager>.Instance.Pop<UIMonologue>();

                if (m_SceneType == kSCENE_TYPE.Wardrobe)
                    m_LabelBtnLeft.cachedTransform.parent.gameObject.SetActive(true);
            }

            if (false == SingletonGameObject<ScriptManager>.Instance.IsPlay())
            {
                // The character's shared button is enabled only in Wardrobe, and only while no
                // script is playing.
                var t_NotifyType = _type == kSCENE_TYPE.Wardrobe ? UILobbyCharacter.kNOTIFY.EnableSharedButton : UILobbyCharacter.kNOTIFY.DisableSharedButton;
                SingletonGameObject<GameManager>.Instance.Notify<UILobbyCharacter>(t_NotifyType);
            }

            m_SceneType = _type;
        }

        // Repeats the glide target so that calls for an unchanged area, which skip the block
        // above, still move the root.
        switch (_type)
        {
            case kSCENE_TYPE.Wardrobe:
                m_fTargetPosX = kMAX_ROOT_POS_X;
                break;

            case kSCENE_TYPE.Lobby:
                m_fTargetPosX = 0.0f;
                break;

            case kSCENE_TYPE.Map:
                m_fTargetPosX = kMIN_ROOT_POS_X;
                break;
        }

        m_bAutoMove = true;
    }

    /// <summary>
    /// Shows the spin-off prompt as a monologue in place of the talk box and hides the left arrow.
    /// UIMonologue is pushed before GetObject so that the lookup finds it.
    /// </summary>
    private void UpdateSpinOffTalk()
    {
        SingletonGameObject<GameManager>.Instance.Hide<UITalkBox>();
        SingletonGameObject<GameManager>.Instance.Push<UIMonologue>(Constants.kPREFAB_UI_LOBBY_MONOLOGUE, null);
        
        var monologue = SingletonGameObject<GameManager>.Instance.GetObject<UIMonologue>();
        monologue.UpdateUI(SingletonGameObject<TextManager>.Instance.GetText(600050));
        monologue.Show();
        
        m_LabelBtnLeft.cachedTransform.parent.gameObject.SetActive(false);
    }

    /// <summary>
    /// Resets all indicators, then picks the sprite, the number label and one indicator for the
    /// next episode. The true-ending flag overrides the script's episode type.
    /// </summary>
    private void UpdateEpisodeButton()
    {
        for (int i = 0, count = m_ListOfEpisodeType.Count; i < count; ++i)
            m_ListOfEpisodeType[i].SetActive(false);

        var t_EpIndex = SingletonObject<DataManager>.Instance.GetNextEpisodeIndex();

        ScriptManager.kEPISODE_TYPE episodeType = SingletonObject<DataManager>.Instance.GetGameData().TRUE_ENDING == 1 ? ScriptManager.kEPISODE_TYPE.TrueEnding : SingletonGameObject<ScriptManager>.Instance.GetEpisodeType(t_EpIndex);
        switch (episodeType)
        {
            case ScriptManager.kEPISODE_TYPE.Critical:
                m_SpriteOfEpisodeBtn.spriteName = "LOBBY_BTN_C";
                break;
            case ScriptManager.kEPISODE_TYPE.Ending:
            case ScriptManager.kEPISODE_TYPE.TrueEnding: 
                m_SpriteOfEpisodeBtn.spriteName = "LOBBY_BTN_D";
                break;
            default:
                m_SpriteOfEpisodeBtn.spriteName = "LOBBY_BTN_B";
                break;
        }

        // The Prologue branch sets a text label but activates no indicator. Only Episode shows the
        // sequence data's EPISODE_NO.
        if (episodeType == ScriptManager.kEPISODE_TYPE.Prologue)
        {
            m_LabelOfEpisodeNo.enabled = true;
            m_LabelOfEpisodeNo.text = SingletonGameObject<TextManager>.Instance.GetText(600064);
        }
        else
        {
            if (episodeType == ScriptManager.kEPISODE_TYPE.Episode)
            {
                m_LabelOfEpisodeNo.enabled = true;
                var t_SeqData = SingletonGameObject<ScriptManager>.Instance.GetDirectionSeqData(t_EpIndex);
                m_LabelOfEpisodeNo.text = t_SeqData.EPISODE_NO.ToString();
            }
            else
                m_LabelOfEpisodeNo.enabled = false;

            // TrueEnding uses indicator 5. Every other type uses its enum value minus one, so
            // m_ListOfEpisodeType needs an entry at each of those indices.
            if (episodeType == ScriptManager.kEPISODE_TYPE.TrueEnding)
                m_ListOfEpisodeType[5].SetActive(true);
            else
            {
                int select = (int)episodeType - 1;
                m_ListOfEpisodeType[select].SetActive (true);
            }
        }
    }

    /// <summary>
    /// Turns on the blackout, which also blocks drag input in Update, then moves to Wardrobe and
    /// shows the go-back button. It calls the base Show directly, so the lobby's own Show steps
    /// (music, button refresh, tutorial and attendance) do not run.
    /// </summary>
    private void ShowCriticalWardrobe()
    {
        Notify(kNOTIFY.EnableBlackOut);
        UpdateNavigator(kSCENE_TYPE.Wardrobe);
        m_RootOfGoBackCriticalBtn.SetActive(true);
        base.Show();
    }
    #endregion Basic. Don't edit this line.

    #region UI Event Handler
    /// <summary>
    /// Honours the true-ending flag first. Otherwise it prepares the next episode and acts on the
    /// prepared type: story types start at once, Ending opens the ending selector, and any other
    /// type moves to Map with the spin-off prompt.
    /// </summary>
    public void OnBtnEpisode()
    {
        SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_01, false);
        
        if (SingletonObject<DataManager>.Instance.GetGameData().TRUE_ENDING == 1)
        {
            SingletonGameObject<ScriptManager>.Instance.PrepareEpisode(ScriptManager.kEPISODE_TYPE.TrueEnding);
            SingletonGameObject<ScriptManager>.Instance.StartEpisode();
            return;
        }

        var t_EpIndex = SingletonObject<DataManager>.Instance.GetNextEpisodeIndex();
        var type = SingletonGameObject<ScriptManager>.Instance.PrepareEpisode(t_EpIndex);

        if(type == ScriptManager.kEPISODE_TYPE.Episode ||
            type == ScriptManager.kEPISODE_TYPE.Critical ||
            type == ScriptManager.kEPISODE_TYPE.Prologue)
        {
            SingletonGameObject<ScriptManager>.Instance.StartEpisode();
        }
        else if(type == ScriptManager.kEPISODE_TYPE.Ending)
        {
            SingletonGameObject<GameManager>.Instance.Push<UIEndingSelector>(Constants.kPREFAB_UI_ENDING_SELECTOR, null);
        }
        else
        {
            UpdateNavigator (kSCENE_TYPE.Map);
            UpdateSpinOffTalk ();
        }   
    }

    /// <summary>
    /// Left arrow: Lobby goes to Wardrobe and Map goes to Lobby. In Wardrobe the left arrow does
    /// nothing.
    /// </summary>
    public void OnBtnLeftScene()
    {
        SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_01, false);
        
        switch (m_SceneType)
        {
            case kSCENE_TYPE.Lobby:
                UpdateNavigator (kSCENE_TYPE.Wardrobe);
                break;

            case kSCENE_TYPE.Map:
                UpdateNavigator (kSCENE_TYPE.Lobby);
                break;
        }
    }

    /// <summary>
    /// Right arrow: Lobby goes to Map and Wardrobe goes to Lobby. In Map the right arrow does
    /// nothing.
    /// </summary>
    public void OnBtnNextScene()
    {
        SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_01, false);
        
        switch (m_SceneType)
        {
            case kSCENE_TYPE.Lobby:
                UpdateNavigator (kSCENE_TYPE.Map);
                break;

            case kSCENE_TYPE.Wardrobe:
                UpdateNavigator (kSCENE_TYPE.Lobby);
                break;
        }
    }

    /// <summary>
    /// Leaves the wardrobe opened by ShowCriticalWardrobe by hiding the lobby and showing the
    /// critical-situation screen.
    /// </summary>
    public void OnBtnGoBackCritical()
    {
        SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_01, false);
        Hide();
        SingletonGameObject<GameManager>.Instance.Show<UICriticalSituation>();
    }

    public void OnBtnHallwayCheck()
    {
        SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_01, false);
        SingletonGameObject<GameManager>.Instance.Push<UIHallWay>(Constants.kPREFAB_UI_HALL_WAY, null);
    }

    public void OnBtnMail()
    {
        SingletonGameObject<GameManager>.Instance.Push<UIMail>(Constants.kPREFAB_UI_MAIL, null);
    }

    public void OnBtnShop()
    {
        SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_01, false);
        SingletonGameObject<GameManager>.Instance.Notify<UIShop>(UIShop.kNOTIFY.ShowItemTab);
    }
    #endregion UI Event Handler. Don't edit this line.

    #region UI Processor
    /// <summary>
    /// The popup's cancel button runs ResultGiveUpSpinOff, and its confirm button has no action. If
    /// no UISubTitlePopup can be obtained, nothing happens.
    /// </summary>
    private void CancelSpinOff()
    {
        UISubTitlePopup subTitlePopup;
        
        if(SingletonGameObject<GameManager>.Instance.TryGetObject<UISubTitlePopup>(out subTitlePopup))
        {
            subTitlePopup.UpdateUI(600054, 600056);
            subTitlePopup.UpdateCancelBtn(true, ResultGiveUpSpinOff, 600057);
            subTitlePopup.UpdateConfirmBtn(true, null, 600058);
            subTitlePopup.SetHideOnlyEscapeEvent(true);
            subTitlePopup.Show();
        }
    }

    /// <summary>
    /// For Patrol and Precaution, the server must record the finish first. The lobby is reset,
    /// re-centred and its episode button refreshed only in that request's callback. Other types
    /// only clear the spin-off overlays and do not navigate.
    /// </summary>
    private void ResultGiveUpSpinOff()
    {
        var t_episodeType = SingletonGameObject<ScriptManager>.Instance.GetCurrentType();

        if(ScriptManager.kEPISODE_TYPE.Patrol == t_episodeType || ScriptManager.kEPISODE_TYPE.Precaution == t_episodeType)
        {
            SingletonObject<NetworkManager>.Instance.ReqFinishedEpisode (0, null, 0, 0, null,
                delegate()
                {
                    DisableSpineOffState();
                    
                    UpdateNavigator (kSCENE_TYPE.Lobby);
                    UpdateEpisodeButton();
                }
            );
        }
        else
        {
            DisableSpineOffState();
        }
    }

    /// <summary>
    /// Hides the spin-off talk, character and distractor overlays and lifts the blackout.
    /// </summary>
    private void DisableSpineOffState()
    {
        SingletonGameObject<GameManager>.Instance.Hide<UITalkBox>();
        SingletonGameObject<GameManager>.Instance.Hide<UICharacter>();
        SingletonGameObject<GameManager>.Instance.Hide<UIDistractor>();
        Notify(kNOTIFY.DisableBlackOut);
    }

    /// <summary>
    /// Clears the current character choice and shows the spin-off prompt again, so another
    /// character can be picked.
    /// </summary>
    private void ChangeSpinOffChar()
    {
        SingletonGameObject<GameManager>.Instance.Hide<UICharacter>();
        SingletonGameObject<GameManager>.Instance.Hide<UIDistractor>();
        Notify(kNOTIFY.DisableBlackOut);
        
        UpdateSpinOffTalk();
    }

    /// <summary>
    /// The memory variants prepare their own episode first. SelectedPlaySpinOff relies on the
    /// spin-off already prepared, as OnBtnEpisode does.
    /// </summary>
    private void SelectedPlaySpinOff(kNOTIFY _noti)
    {
        if(kNOTIFY.SelectedPlaySpinOff != _noti)
            SingletonGameObject<ScriptManager>.Instance.PrepareEpisode(kNOTIFY.SelectedMemory1 == _noti ? ScriptManager.kEPISODE_TYPE.Memory_01 : ScriptManager.kEPISODE_TYPE.Memory_02);
        
        int t_index = SingletonGameObject<ScriptManager>.Instance.GetCurrentSpinOffIndex();

        // An unowned spin-off needs item 4000 (count 1). Without it, a popup offers the shop tab.
        // With it, the purchase request runs, and its callback adds the spin-off locally and
        // starts it.
        if (false == SingletonObject<DataManager>.Instance.HasAnSpinOff(t_index))
        {
            if (false == SingletonObject<DataManager>.Instance.HasItem(4000, 1))
            {
                var popup = SingletonGameObject<GameManager>.Instance.GetObject<UIPopup>();
                popup.UpdateUI (600067);
                popup.UpdateCancelBtn (true, null, 600002);
                popup.UpdateConfirmBtn (true, delegate() {
                    SingletonGameObject<GameManager>.Instance.Notify<UIAsset>(UIAsset.kNOTIFY.ApplyDepthForShop);
                    SingletonGameObject<GameManager>.Instance.Notify<UIShop>(UIShop.kNOTIFY.ShowItemTab);
                }, 600036);
                popup.Show ();
            }
            else
            {
                SingletonObject<NetworkManager>.Instance.ReqBuySpinOff(t_index,
                    delegate()
                    {
                        SingletonObject<DataManager> .Instance .AddSpinOff (t_index);

                        StartSpinOff ();
                    }
                );
            }
        }
        else
            StartSpinOff ();
    }

    /// <summary>
    /// Hides the lobby and the spin-off overlays before starting the prepared episode. It reports
    /// the UseTicket achievement on every start, including starts of spin-offs already owned.
    /// </summary>
    private void StartSpinOff()
    {
        Hide ();
        SingletonGameObject<GameManager>.Instance.Hide<UITalkBox>();
        SingletonGameObject<GameManager>.Instance.Hide<UICharacter>();
        SingletonGameObject<GameManager>.Instance.Hide<UIDistractor>();
        
        SingletonGameObject<ScriptManager>.Instance.StartEpisode();
        SingletonObject<AchievementManager>.Instance.ReportProgress(kACHIEVEMENT.UseTicket, null);
    }
    #endregion UI Processor. Don't edit this line.

    #region Attendance
    private void CheckAttendance()
    {
        // Repeats the new-attendance test so that the AttendanceCheck notification also does
        // nothing when there is no new attendance.
        if (false == SingletonObject<DataManager>.Instance.IsNewAttendance())
            return;
        
        SingletonGameObject<GameManager>.Instance.Push<UIAttendancePopup>(Constants.kPREFAB_UI_ATTENDANCE_POPUP, null);
    }
    #endregion Attendance. Don't edit this line.

    private void CheckHallwayTime()
    {
        // Subtracting 1 keeps the overshoot, so a tick of 1.02 becomes 0.02 and the one-second
        // rhythm does not drift.
        m_fHallwayCheckTick += Time.deltaTime;
        if(m_fHallwayCheckTick < 1.0f)
            return;

        m_fHallwayCheckTick--;
        // Once the badge is lit, the timer is not queried again until InitHallWay turns the badge
        // off. If no remaining time is available, the badge stays off.
        if(m_SpriteOfHallwayNew.enabled)
            return;
        
        float t_remainTime;
        if(SingletonObject<DataManager>.Instance.TryGetQuestRemainTime(out t_remainTime))
        {
            if(0.0f < t_remainTime)
                return;

            m_SpriteOfHallwayNew.enabled = true;
        }
    }
    
    #region Local Push
    /// <summary>
    /// Uses the same id 1000 as RegistLocalPush, so this removes the reminder registered there.
    /// </summary>
    private void UnRegistLocalPush()
    {
        SingletonGameObject<AndroidManager>.Instance.UnregistLocalPush(1000);
    }

    private void RegistLocalPush()
    {
        // Registers only when push is enabled in config and some quest time remains. The delay is
        // the remaining time cast to long, so 59.8 becomes 59.
        if (!SingletonObject<DataManager>.Instance.GetConfigData().PUSH)
            return;
        
        float t_remainTime;
        if(SingletonObject<DataManager>.Instance.TryGetQuestRemainTime(out t_remainTime))
        {
            if(0.0f >= t_remainTime)
                return;

            SingletonGameObject<AndroidManager>.Instance.RegistLocalPush(
                1000, 
                SingletonGameObject<TextManager>.Instance.GetText (600259), 
                SingletonGameObject<TextManager>.Instance.GetText (600260),
                (long)t_remainTime);
        }
    }
    #endregion
}
