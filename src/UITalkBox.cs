/*
 * Shows dialogue lines and tells ScriptManager, through EndTalkEffect, when each line has fully
 * appeared. UpdateUI(int, string) sets the name tag, inserts the nickname and logs the line. It
 * then either shows the line at once in fast auto mode or leaves it for Update to type one
 * character per kTYPING_DELAY, copying color tags whole. In auto mode the notification waits
 * kTYPING_END_DELAY. Notify lets other code finish typing early, hide the box, resume after
 * nickname entry or clear the log.
 */
using UnityEngine;
using Bratara;
public sealed class UITalkBox : Bratara.H5Layer
{
    public enum kNOTIFY
    {
        EndEffect,
        HideTalkBox,
        EndInputNick,

        ClearLog,
    }
    public enum kTYPING_TYPE
    {
        None,
        Typing,
    }

    /// <summary>
    /// With None, Update types nothing and EndEffect is ignored. With Typing, the pending line is
    /// revealed character by character.
    /// </summary>
    [SerializeField] private kTYPING_TYPE m_TypingType = kTYPING_TYPE.None;
    [SerializeField] private GameObject m_RootOfTalkBox = null;
    [SerializeField] private GameObject m_RootOfSkip = null;
    [SerializeField] private GameObject m_RootNameTag = null;
    [SerializeField] private UILabel m_LabelName = null;
    [SerializeField] private UILabel m_LabelTalk = null;

    [SerializeField] private GameObject m_RootOfDebug = null;
    [SerializeField] private GameObject m_RootOfLog = null;
    [SerializeField] private UILabel m_LabelDebugIndex = null;
    [SerializeField] private GameObject m_RootOfAutoButton = null;
    [SerializeField] private UILabel m_LabelOfAuto = null;
    [SerializeField] private GameObject m_RootOfNoneAutoButton = null;

    [SerializeField] private float kTYPING_END_DELAY = 0.25f;
    [SerializeField] private float kTYPING_DELAY = 0.25f;

    /// <summary>
    /// Time collected toward the next character. Update subtracts kTYPING_DELAY instead of zeroing
    /// it, so the remainder carries into the next step.
    /// </summary>
    private float m_fTypingTime = 0.0f;

    private char[] m_arrStringChar = null;
    private int m_nTypingPos = 0;

    private float m_fTypingEndDelay = 0.0f;
    private float m_fPlayTime = 0.0f;

    /// <summary>
    /// Holds every line given to UpdateUI(int, string), oldest first, after nickname substitution;
    /// only ClearLog empties it.
    /// </summary>
    private System.Collections.Generic.List<TALK_LOG_DATA> m_ListOfTalkLog = new System.Collections.Generic.List<TALK_LOG_DATA>();
    public UITalkBox() : base() { }
    public override void DisposeObject()
    {

    }
#region << CyclusManager Method >>
    public override void Initialization()
    {
        base.Initialization();

        TopCheckable = false;
        Hide();
    }
    public override void Show()
    {
        base.Show();

        m_fPlayTime = 0.0f;

        if (m_RootOfTalkBox != null)
            m_RootOfTalkBox.SetActive(true);

        // The auto buttons and the log button appear only while a script plays outside the
        // prologue. The skip button appears only in the prologue, and only once ENDING_LIST holds
        // at least one entry.
        if (ScriptManager.Instance.IsPlay() && ScriptManager.Instance.GetCurrentType() != ScriptManager.kEPISODE_TYPE.Prologue)
        {
            bool bAuto = ScriptManager.Instance.IsAuto();
            m_RootOfAutoButton.SetActive(bAuto);
            m_RootOfNoneAutoButton.SetActive(!bAuto);

            m_RootOfSkip.SetActive(false);
            m_RootOfLog.SetActive(true);
        }
        else
        {
            m_RootOfAutoButton.SetActive(false);
            m_RootOfNoneAutoButton.SetActive(false);

            m_RootOfLog.SetActive(false);

            if (ScriptManager.Instance.GetCurrentType() == ScriptManager.kEPISODE_TYPE.Prologue && DataManager.Instance.GetGameData().ENDING_LIST.Count != 0)
            {
                m_RootOfSkip.SetActive(true);
            }
            else
            {
                m_RootOfSkip.SetActive(false);
            }
        }

        m_RootOfDebug.SetActive(false);
    }
    public override void Notify(System.Enum _value)
    {
        switch (Bratara.ExtensionManager.Parse<kNOTIFY>(_value))
        {
            case kNOTIFY.EndEffect:
                {
                    // Returns without notifying when nothing is being typed, so an EndEffect that
                    // arrives after the line has already completed does not send EndTalkEffect a
                    // second time.
                    if (m_TypingType == kTYPING_TYPE.None)
                        return;

                    if (m_arrStringChar == null)
                        return;

                    // The whole string replaces the partly typed text, and nulling the array stops
                    // Update from typing further.
                    m_LabelTalk.text = new string(m_arrStringChar);
                    m_arrStringChar = null;

                    ScriptManager.Instance.Notify(ScriptManager.kNOTIFY.EndTalkEffect);
                }
                break;

            case kNOTIFY.HideTalkBox:
                {
                    m_RootOfTalkBox.SetActive(false);
                }
                break;

            case kNOTIFY.EndInputNick:
                {
                    m_TypingType = kTYPING_TYPE.Typing;

                    ScriptManager.Instance.Notify(ScriptManager.kNOTIFY.EndTalkEffect);
                }
                break;

            case kNOTIFY.ClearLog:
                {
                    m_ListOfTalkLog.Clear();
                }
                break;
        }
    }
#endregion
#region << Cycle Method >>
    void Update()
    {
        m_fPlayTime += Time.deltaTime;

        if (m_fTypingEndDelay > 0f)
        {
            // With a 0.25 delay and 0.1-second frames, the countdown goes 0.15, 0.05, then -0.05.
            // EndTalkEffect is sent on the third frame, and this branch is not entered again.
            m_fTypingEndDelay -= Time.deltaTime;

            if (m_fTypingEndDelay > 0f)
                return;

            ScriptManager.Instance.Notify(ScriptManager.kNOTIFY.EndTalkEffect);

            return;
        }

        if (m_TypingType == kTYPING_TYPE.None)
            return;

        if (m_arrStringChar == null || m_arrStringChar.Length == m_nTypingPos)
            return;

        // UpdateUI presets the timer to kTYPING_DELAY, so the first frame pushes it over and the
        // first character appears at once: 0.25 + 0.016 = 0.266, which leaves 0.016. At most one
        // step runs per frame.
        m_fTypingTime += Time.deltaTime;

        if (m_fTypingTime <= kTYPING_DELAY)
            return;

        m_fTypingTime -= kTYPING_DELAY;

        char cChar = m_arrStringChar[m_nTypingPos];

        // A '[' that starts a six-digit color tag, or a "[-]" closing tag, is copied whole in one
        // step so the label never shows part of a tag. Any other '[' is typed as a plain
        // character.
        if (cChar.Equals('['))
        {
            int nMove = CheckBBCodeOpenSymbol();

            if (nMove != m_nTypingPos)
            {
                MoveToIndex(nMove);
            }
            else
            {
                int nCloseMove = CheckBBCodeCloseSymbol();

                if (nCloseMove != m_nTypingPos)
                    MoveToIndex(CheckBBCodeCloseSymbol());
                else
                    m_LabelTalk.text += cChar.ToString();
            }
        }
        else
        {
            m_LabelTalk.text += cChar.ToString();
        }

        // MoveToIndex leaves the position on the last copied index, so this increment also moves
        // past a tag. When the line ends, auto mode starts the end delay instead of notifying at
        // once.
        if (++m_nTypingPos == m_arrStringChar.Length)
        {
            m_arrStringChar = null;

            if (ScriptManager.Instance.IsAuto())
            {
                m_fTypingEndDelay = kTYPING_END_DELAY;
            }
            else
            {
                ScriptManager.Instance.Notify(ScriptManager.kNOTIFY.EndTalkEffect);
            }
        }
    }
#endregion

    public void UpdateUI(int _nameCode, string _talk)
    {
        if (_nameCode != 0)
        {
            if (_nameCode == Constants.kREPLACE_USER_NICK)
            {
                m_LabelName.text = DataManager.Instance.GetGameData().NICK;
            }
            else
            {
                m_LabelName.text = TextManager.Instance.GetText(_nameCode);
            }
            m_RootNameTag.SetActive(true);
        }
        else
            m_RootNameTag.SetActive(false);

        // Only lines containing {0} go through string.Format, with one argument. Such a line that
        // also holds {1} or an unpaired brace makes it throw FormatException.
        if (_talk.Contains("{0}"))
        {
            _talk = string.Format(_talk, DataManager.Instance.GetGameData().NICK);
        }

        TALK_LOG_DATA log = new TALK_LOG_DATA();
        log.NAME_CODE = _nameCode;
        log.TALK = _talk;
        m_ListOfTalkLog.Add(log);

        // In fast auto the line is shown at once and the end delay is kTYPING_END_DELAY ×
        // kFAST_AUTO, after which Update sends EndTalkEffect. Otherwise typing restarts from index
        // 0 on an empty label.
        m_TypingType = (ScriptManager.Instance.IsFastAuto()) ? kTYPING_TYPE.None : kTYPING_TYPE.Typing;
        if (m_TypingType == kTYPING_TYPE.None)
        {
            m_LabelTalk.text = _talk;

            m_fTypingEndDelay = kTYPING_END_DELAY * Constants.kFAST_AUTO;
        }
        else
        {
            m_fTypingEndDelay = 0.0f;
            m_fTypingTime = kTYPING_DELAY;

            m_nTypingPos = 0;

            m_LabelTalk.text = string.Empty;
            m_arrStringChar = _talk.ToCharArray();
        }

        if (!CacheGameObject.activeSelf)
            Show();

        // At the script's nickname-input point, when no nickname is saved yet, the end delay is
        // cancelled and typing is switched to None. Neither Update nor EndEffect then sends
        // EndTalkEffect while the nickname screen is open; EndInputNick sends it later.
        if (ScriptManager.Instance.GetCurrentIndex() == Constants.kNICK_INPUT_DIRECTION_INDEX && ScriptManager.Instance.GetCurrentScriptIndex() == Constants.kNICK_INPUT_SCRIPT_INDEX)
        {
            string nickName = DataManager.Instance.GetGameData().NICK;
            if (string.IsNullOrEmpty(nickName))
            {
                m_fTypingEndDelay = 0f;
                ScriptManager.Instance.Notify(ScriptManager.kNOTIFY.InputNickname);
                GameManager.Instance.Push<UIInputNickName>(Constants.kPREFAB_UI_INPUT_NICKNAME);

                m_TypingType = kTYPING_TYPE.None;
            }
        }
    }
    public void UpdateUI(string _talk)
    {
        if (m_TypingType == kTYPING_TYPE.None)
        {
            m_LabelTalk.text = _talk;
            ScriptManager.Instance.Notify(ScriptManager.kNOTIFY.EndTalkEffect);
        }
        else
        {
            m_fTypingTime = kTYPING_DELAY;
            m_nTypingPos = 0;

            m_LabelTalk.text = string.Empty;
            m_arrStringChar = _talk.ToCharArray();
        }
    }

    #region << event Method >>
    public void OnBtnAuto()
    {
        SoundManager.Instance.PlayEffect(kSOUND_EFFECT.Touch_01);

        if (DataManager.Instance.ROUND_OF_EPISODE > 0)
        {
            if (ScriptManager.Instance.IsAuto())
            {
                if (ScriptManager.Instance.IsFastAuto()) {
                    ScriptManager.Instance.Notify(ScriptManager.kNOTIFY.Auto);
                }

                ScriptManager.Instance.Notify(ScriptManager.kNOTIFY.FastAuto);
            }
            else
            {
                ScriptManager.Instance.Notify(ScriptManager.kNOTIFY.Auto);
            }
        }
        else
        {
            ScriptManager.Instance.Notify(ScriptManager.kNOTIFY.Auto);
        }

        // The button state and label are read back from ScriptManager after the notifications. The
        // text id passed to GetText differs for fast auto and plain auto.
        bool bAuto = ScriptManager.Instance.IsAuto();
        m_RootOfAutoButton.SetActive(bAuto);
        m_RootOfNoneAutoButton.SetActive(!bAuto);
        if (bAuto)
        {
            int id = ScriptManager.Instance.IsFastAuto() ? 600247 : 600219;
            m_LabelOfAuto.text = TextManager.Instance.GetText(id);
        }
    }
    public void OnBtnSkip()
    {
        m_RootOfSkip.SetActive(false);

        SoundManager.Instance.PlayEffect(kSOUND_EFFECT.Touch_01);

        ScriptManager.Instance.SkipToDistractor();
    }
    public void OnBtnPrev()
    {
        
    }
    // Debug Method
    public void OnBtnDebugIndex(string _value)
    {
        
    }
    public void OnShowTalkLog()
    {
        SoundManager.Instance.PlayEffect(kSOUND_EFFECT.Touch_01);
        // Each auto notification is sent only when its mode is on, to switch it off, and the
        // non-auto button is shown to match.
        if (ScriptManager.Instance.IsAuto())
            ScriptManager.Instance.Notify(ScriptManager.kNOTIFY.Auto);
        if (ScriptManager.Instance.IsFastAuto())
            ScriptManager.Instance.Notify(ScriptManager.kNOTIFY.FastAuto);
        m_RootOfAutoButton.SetActive(false);
        m_RootOfNoneAutoButton.SetActive(true);

        GameManager.Instance.Push<UITalkLog>(Constants.kPREFAB_UI_INGAME_TALK_LOG);
        // The layer pushed just above receives the live list. UITalkLog builds its slots right
        // away, so lines added later do not appear in the open log.
        var layer = GameManager.Instance.GetObject<UITalkLog>();
        layer.UpdateUI(m_ListOfTalkLog);
    }
    #endregion

    /// <summary>
    /// Returns m_nTypingPos when the six characters after '[' are not all hex digits. For
    /// "[ff0000]" at position 0, the end index is 7 and it returns 7, so MoveToIndex copies indices
    /// 0 to 7: the tag alone.
    /// </summary>
    private int CheckBBCodeOpenSymbol()
    {
        int nCheckCount = 6;

        int nLength = m_arrStringChar.Length;
        int nCheckEndIndex = m_nTypingPos + 1 + nCheckCount;
        for (int i = m_nTypingPos + 1; i < nCheckEndIndex; ++i)
        {
            if (i >= nLength)
                return m_nTypingPos;

            char cChar = m_arrStringChar[i];
            int asckCode = cChar;

            // Accepts ASCII '0' to '9', 'A' to 'F' and 'a' to 'f'. The character after the six
            // digits is not checked for ']'.
            if (48 <= asckCode && asckCode <= 57)
                continue;

            if (65 <= asckCode && asckCode <= 70)
                continue;

            if (97 <= asckCode && asckCode <= 102)
                continue;

            return m_nTypingPos;
        }

        return nCheckEndIndex;
    }
    /// <summary>
    /// Matches "[-]". For this at position p it returns p + 2, the index of its ']'. When '-' is the
    /// last character, it returns p + 2 as well.
    /// </summary>
    private int CheckBBCodeCloseSymbol()
    {
        int nLength = m_arrStringChar.Length;
        int nCheckIndex = m_nTypingPos;
        if (++nCheckIndex < nLength)
        {
            if (!m_arrStringChar[nCheckIndex].Equals('-'))
                return m_nTypingPos;

            if (++nCheckIndex < nLength && !m_arrStringChar[nCheckIndex].Equals(']'))
                return m_nTypingPos;

            // For a line ending in "[-", with p = n − 2, this returns n, which is past the end;
            // MoveToIndex clamps it to n − 1.
            return nCheckIndex;
        }

        return m_nTypingPos;
    }
    private void MoveToIndex(int _checkIndex)
    {
        if (m_nTypingPos == _checkIndex)
            return;

        if (_checkIndex >= m_arrStringChar.Length)
            _checkIndex = m_arrStringChar.Length - 1;

        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();

        // The position ends on the last copied index, not after it, because Update's increment
        // moves past it. For "[ff0000]" at 0 it ends at 7, and Update moves it to 8.
        for (int i = m_nTypingPos; i <= _checkIndex; ++i)
        {
            stringBuilder.Append(m_arrStringChar[i]);
            m_nTypingPos = i;
        }

        m_LabelTalk.text += stringBuilder.ToString();
    }
};
