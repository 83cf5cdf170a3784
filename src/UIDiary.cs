/*
 * Diary layer that shows one character at a time. The selected character index drives the title,
 * introduction, portrait and three illustration slots (patrol, precaution, ending). m_nCharIndex
 * is the shared state: UpdateUI ignores a repeat of the current index, and the DisableCharTab
 * notify resets it to -1 so the next selection always redraws. Each slot's lock sprite also serves
 * as the locked flag that the illustration buttons read. Each alarm sprite marks a seen ending
 * whose illustration is not yet shared. The puzzle view and the info view replace each other.
 */
using System;
using Bratara;
using UnityEngine;
public sealed class UIDiary : H5Layer
{
    /// <summary>
    /// RefreshAlarm recomputes the three alarm sprites; DisableCharTab clears the selection before
    /// the puzzle is shown.
    /// </summary>
    public enum kNOTIFY
    {
        RefreshAlarm,
        DisableCharTab
    }

    [SerializeField]
    private UILabel m_LabelOfTitle;

    [SerializeField]
    private UISprite m_SpriteOfPortrait;

    [SerializeField]
    private UILabel m_LabelOfIntroduce;

    [SerializeField]
    private UISprite m_SpriteOfPatrolIllu;
    [SerializeField]
    private UISprite m_SpriteOfPatrolLock;

    [SerializeField]
    private UISprite m_SpriteOfPrecautionIllu;
    [SerializeField]
    private UISprite m_SpriteOfPrecautionLock;

    [SerializeField]
    private UISprite m_SpriteOfEndingIllu;
    [SerializeField]
    private UISprite m_SpriteOfEndingLock;

    // 이미지들 최신화 될 때 마다 아래 알람 체크 해서 Active혹은 Deactive 시켜야 함.
    [SerializeField]
    private UISprite m_SpriteOfPatrolSharedAlarm;

    [SerializeField]
    private UISprite m_SpriteOfPrecautionSharedAlarm;

    [SerializeField]
    private UISprite m_SpriteOfEndingSharedAlarm;

    // 히든 에피소드인 TrueEnding 버튼.
    [SerializeField]
    private GameObject m_RootOfTrueEndingBtn;

    [SerializeField]
    private GameObject m_RootOfInfo;

    [SerializeField]
    private UIDiaryPuzzle m_DiaryPuzzle;

    [SerializeField]
    private UIToggle[] m_ToggleTab;

    /// <summary>
    /// Index of the character currently shown. It starts at 0, so the UpdateUI(1) call in
    /// Initialization passes the same-index guard. UpdateUI sets it, and DisableCharTab sets it to
    /// -1 so that no tab index matches.
    /// </summary>
    private int m_nCharIndex;

    public override void DisposeObject()
    {
    }

    public override void Initialization()
    {
        base.Initialization();

        EscapeEvent = true;

        // 인덱스 초기화를 1로 해준다. 
        // (중간에 캐릭터 오브젝트 클릭을 위해 클릭시 토글 상태 딸깍 처리 랑 일러스트 인덱스 체크..)
        // ( 같은 캐릭터 클릭시 에러 방지 )
        UpdateUI(1);

        var gameData = SingletonObject<DataManager>.Instance.GetGameData();
        // The true-ending button appears when COMPLETE_TRUE_ENDING is nonzero or TRUE_ENDING is
        // above 1. For example, 0 and 1 hide it, while 0 and 2 show it.
        var hasTrueEnding = (gameData.COMPLETE_TRUE_ENDING != 0 || gameData.TRUE_ENDING > 1) ? true : false;
        m_RootOfTrueEndingBtn.SetActive(hasTrueEnding);
    }

    public override void OnEscapeEvent()
    {
        SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_02);
        SingletonGameObject<GameManager>.Instance.Pop<UIDiary>();
    }

    public override void Notify(Enum _value)
    {
        var type = _value.Parse<kNOTIFY>();
        if (type == kNOTIFY.RefreshAlarm)
        {
            // Redraws only the alarms for the current character; illustrations and locks stay as
            // they are.
            UpdateSharedAlarm(ScriptManager.kEPISODE_TYPE.Patrol, m_SpriteOfPatrolSharedAlarm);
            UpdateSharedAlarm(ScriptManager.kEPISODE_TYPE.Precaution, m_SpriteOfPrecautionSharedAlarm);
            UpdateSharedAlarm(ScriptManager.kEPISODE_TYPE.Ending, m_SpriteOfEndingSharedAlarm);
        }
        else if (type == kNOTIFY.DisableCharTab)
        {
            // 꺼주고 Reset해줌.
            // ===========================================================================================
            // DiaryPuzzle에서 뒤로가기 버튼..
            // 만약, 이전 ManualUpdate에서 5를 누른 상태면 여기서 다시 5 OnUpdateUI 해주자!
            // 호출에서 다시 이표현식을 타니 토글은 on처리가 될 것
            // (이미 활성화 돼있는 토글을 false 처리 해주면 LateValueTrigger에 의해 상태가 사라짐.)
            // ===========================================================================================
            m_nCharIndex = -1;
            // Untoggling every tab along with resetting the index means any later tab activation,
            // even of the tab that was active, reaches UpdateUI with a different index.
            for (int i = 0, iMax = m_ToggleTab.Length; i < iMax; ++i)
                m_ToggleTab[i].Set(false);
        }
    }

    public void UpdateUI(int _charIndex)
    {
        // 중간에 토글을 끄고 난 다음, 다른 토글을 활성화 해주면 이벤트 타고 OnToggleTab되는데..
        // 만약 끈 토글을 다시 활성화 해준다면 같은 ID다보니 return시켜서 Update가 이어지지 않아서
        // 게임 에러가 남
        if (m_nCharIndex == _charIndex)
            return;

        // Selecting a character always switches from the puzzle back to the info view.
        m_RootOfInfo.SetActive(true);
        m_DiaryPuzzle.Hide();

        // 캐릭터 인덱스 값 저장.
        m_nCharIndex = _charIndex;

        // 타이틀 :: 캐릭터 이름.
        m_LabelOfTitle.text = SingletonGameObject<TextManager>.Instance.GetTextFormat(8106, new int[]{ (_charIndex) });

        // 캐릭터 포트레잇
        // 캐릭터 소개글 :: TextId = 8100 + 캐릭터 인덱스.
        m_LabelOfIntroduce.text = SingletonGameObject<TextManager>.Instance.GetText(8100 + _charIndex);
        // The portrait sprite name is the index appended to a prefix, e.g. index 3 gives
        // DIARY_PROFILE_3.
        m_SpriteOfPortrait.spriteName = "DIARY_PROFILE_" + m_nCharIndex;

        UpdateIllu(m_SpriteOfPatrolIllu, m_SpriteOfPatrolLock, ScriptManager.kEPISODE_TYPE.Patrol, m_SpriteOfPatrolSharedAlarm);
        UpdateIllu(m_SpriteOfPrecautionIllu, m_SpriteOfPrecautionLock, ScriptManager.kEPISODE_TYPE.Precaution, m_SpriteOfPrecautionSharedAlarm);
        UpdateIllu(m_SpriteOfEndingIllu, m_SpriteOfEndingLock, ScriptManager.kEPISODE_TYPE.Ending, m_SpriteOfEndingSharedAlarm);
    }

    private void UpdateIllu(UISprite _illuSprite, UISprite _lockSprite, ScriptManager.kEPISODE_TYPE _type, UISprite _alarmSprite)
    {
        string type = string.Empty;
        // Maps the episode type to its sprite letter: patrol B, precaution A, ending C. Any other
        // type leaves the letter empty.
        switch (_type)
        {
            case ScriptManager.kEPISODE_TYPE.Patrol:
                type = "B";
                break;
            case ScriptManager.kEPISODE_TYPE.Precaution:
                type = "A";
                break;
            case ScriptManager.kEPISODE_TYPE.Ending:
                type = "C";
                break;
        }
        // Character ids are 100 plus the index, so index 3 looks up character 103's ending index
        // for this episode type.
        var charID = 100 + m_nCharIndex;
        var episodeIndex = SingletonGameObject<ScriptManager>.Instance.GetEndingIndex(charID, _type);
        // A seen ending gets the open art and a hidden lock, e.g. index 2 patrol becomes
        // DIARY_2B_OPEN. An unseen one gets DIARY_2B_CLOSE with the lock enabled, and the button
        // handlers read that lock.
        if (SingletonObject<DataManager>.Instance.HasAnEnding(episodeIndex))
        {
            // 엔딩 봤음.
            _illuSprite.spriteName = string.Format("DIARY_{0}{1}_OPEN", m_nCharIndex, type);
            _lockSprite.enabled = false;
        }
        else
        {
            // 엔딩 못 봄.
            _illuSprite.spriteName = string.Format("DIARY_{0}{1}_CLOSE", m_nCharIndex, type);
            _lockSprite.enabled = true;
        }

        UpdateSharedAlarm(_type, _alarmSprite);
    }

    private void UpdateSharedAlarm(ScriptManager.kEPISODE_TYPE _type, UISprite _alarmSprite)
    {
        var charID = 100 + m_nCharIndex;
        var episodeIndex = SingletonGameObject<ScriptManager>.Instance.GetEndingIndex(charID, _type);
        if (SingletonObject<DataManager>.Instance.HasAnEnding(episodeIndex))
        {
            // For a seen ending, the alarm shows while its illustration is not yet shared. The
            // ending slot of character kCHAR_INDEX_JG is the exception and, like unseen endings,
            // falls through to a hidden alarm.
            if (m_nCharIndex != Constants.kCHAR_INDEX_JG || _type != ScriptManager.kEPISODE_TYPE.Ending)
            {
                _alarmSprite.enabled = !SingletonObject<DataManager>.Instance.HasSharedIllu(episodeIndex);
                return;
            }
		}
        _alarmSprite.enabled = false;
    }

    // 캐릭터 선택 토글..
    public void OnToggleTab(string _name)
    {
        // 캐릭터 인덱스 업데이트
        SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_01);
        // Only the last digit of the toggle name is used, e.g. "13" gives index 3.
        int nCharIndex = int.Parse(_name) % 10;
        UpdateUI(nCharIndex);
    }

    // 일러스트 클릭 이벤트 -> 팝업 Show !
    public void OnBtnEndinglIllu()
    {
        SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_01);

        // If Unlock ShowPopup
        if (m_SpriteOfEndingLock.enabled)
        {
            // 불가능 메시지 처리~
            SingletonGameObject<PoolManager>.Instance.Pop<UIToast>().Show(600094);
            return;
        }

        ShowDetailIllustrator(ScriptManager.kEPISODE_TYPE.Ending);
    }

    public void OnBtnPatrolIllu()
    {
        SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_01);

        // If Unlock ShowPopup
        if (m_SpriteOfPatrolLock.enabled)
        {
            // 아직은 P에서 만난 캐릭터가 아닙니다.
            string localizingText = SingletonGameObject<TextManager>.Instance.GetTextFormat(600196, new int[]{m_nCharIndex});
            SingletonGameObject<PoolManager>.Instance.Pop<UIToast>().Show(localizingText);
            return;
        }

        ShowDetailIllustrator(ScriptManager.kEPISODE_TYPE.Patrol);
    }

    public void OnBtnPrecautionlIllu()
    {
        SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_01);

        // If Unlock ShowPopup
        if (m_SpriteOfPrecautionLock.enabled)
        {
            // 아직은 P에서 만난 캐릭터가 아닙니다.
            string localizingText = SingletonGameObject<TextManager>.Instance.GetTextFormat(600197, new int[]{m_nCharIndex});
            SingletonGameObject<PoolManager>.Instance.Pop<UIToast>().Show(localizingText);
            return;
        }

        ShowDetailIllustrator(ScriptManager.kEPISODE_TYPE.Precaution);
    }

    public void OnBtnTrueEnding()
    {
        // 다이어리 메인 닫기..
        OnEscapeEvent();

        SingletonGameObject<ScriptManager>.Instance.PrepareEpisode(ScriptManager.kEPISODE_TYPE.TrueEnding);
        SingletonGameObject<ScriptManager>.Instance.StartEpisode();
        SingletonGameObject<ScriptManager>.Instance.SetAgainView(true);
    }

    public void OnBtnPuzzle()
    {
        SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_01);

        // Resets the selection and untoggles the tabs, so any tab pressed while the puzzle is open
        // redraws the info view.
        Notify(kNOTIFY.DisableCharTab);
        m_RootOfInfo.SetActive(false);
        m_DiaryPuzzle.UpdateUI();
        m_DiaryPuzzle.Show();
    }

    private void ShowDetailIllustrator(ScriptManager.kEPISODE_TYPE _type)
    {
        // The illustration layer is pushed first so that GetObject returns it, and is then filled
        // with the current character and the chosen episode type.
        SingletonGameObject<GameManager>.Instance.Push<UIDiaryIllustration>(Constants.kPREFAB_UI_DIARY_ILLUSTRATION, null);
        var diaryIllustration = SingletonGameObject<GameManager>.Instance.GetObject<UIDiaryIllustration>();
        diaryIllustration.UpdateUI(m_nCharIndex, _type);
    }
}
