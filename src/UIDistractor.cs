/*
 * Presents a list of choice slots, optionally with a countdown and a hint button. UpdateUI takes
 * one pooled UIDistractorSlot per SELECT_DATA and starts the countdown when an entry has a
 * positive TIME. Sort then slides the slots in from the right, and Show displays them. Update
 * drains the countdown and the tip's display time each frame. When the countdown runs out, the
 * first slot whose TIME is zero is taken as the answer. Hide releases every slot through
 * DisposeSlot, which is what empties m_ListSlot before the next UpdateUI.
 */
using UnityEngine;
using Bratara;
using System.Collections.Generic;

public sealed class UIDistractor : H5Layer
{
    [SerializeField] float kHINT_ACTIVE_TIME = 10.0f;
    [SerializeField] float kSTART_Y = -300.0f;
    [SerializeField] float kSPACE = 100.0f;
    [SerializeField] float kGUAGE_MAX = 450.0f;
    [SerializeField] float kTWEEN_ANI_DURATION = 0.5f;
    [SerializeField] float kTWEEN_ANI_INTERVAL = 0.25f;

    [SerializeField] GameObject m_RootOfHint = null;
    [SerializeField] GameObject m_RootOfTip = null;    
    [SerializeField] GameObject m_RootOfTimeAttack = null;    
    [SerializeField] UISprite m_SpriteGuage = null;

    float m_fRemainActiveTimeOfHint = 0.0f;
    /// <summary>
    /// Zero means the current list has no countdown, and CheckWrongChoice tests for that.
    /// </summary>
    float m_fRemainTimeAttackSec = 0.0f;
    float m_fTime = 0.0f;

    List<UIDistractorSlot> m_ListSlot = new List<UIDistractorSlot>();

	public UIDistractor() { }

    public override void DisposeObject()
	{
        DisposeSlot();
    }

	public override void Initialization()
	{
		base.Initialization();

        Hide();
    }

    public override void Hide()
    {
        DisposeSlot();
        base.Hide();
    }

    void DisposeSlot()
    {
        for(int i = m_ListSlot.Count, j = 0; j < i; j++) m_ListSlot[j].DisposeObject();
        m_ListSlot.Clear();
    }

    void Update()
    {
        UpdateTimeAttackSec();
        UpdateTip();
    }

    void UpdateTimeAttackSec()
    {
        if(m_RootOfTimeAttack.activeSelf == false) return;
        // The countdown pauses while another layer is on top.
        if(!SingletonGameObject<GameManager>.Instance.IsTop<UIDistractor>()) return;

        m_fRemainTimeAttackSec -= Time.deltaTime;
        // The gauge width follows the fraction of time left. With TIME 10 and 6 s remaining it is
        // 0.6 × 450 = 270 pixels.
        float _per = m_fRemainTimeAttackSec / m_fTime;
        m_SpriteGuage.SetDimensions((int)(kGUAGE_MAX * _per), 6);

        if(m_fRemainTimeAttackSec > 0) return;
        
        for(int i = m_ListSlot.Count, j = 0; j < i; j++)
        {
            UIDistractorSlot _slot = m_ListSlot[j];
            SELECT_DATA _data = _slot.GetData();
            // Entries with a nonzero TIME are skipped. The first zero-TIME entry's INDEX is where
            // the script moves after the WrongChoice notice.
            if(_data.TIME != 0) continue;

            SingletonGameObject<ScriptManager>.Instance.Notify(ScriptManager.kNOTIFY.WrongChoice);
            SingletonGameObject<ScriptManager>.Instance.MoveToNext(_data.INDEX);
            SingletonGameObject<GameManager>.Instance.Hide<UIDistractor>();
            break;
        }
    }

    void UpdateTip()
    {
        if(m_RootOfTip.activeSelf == false) return;

        m_fRemainActiveTimeOfHint -= Time.deltaTime;
        if(m_fRemainActiveTimeOfHint > 0.0f) return;

        m_RootOfTip.SetActive(false);
    }

    public void UpdateUI(List<SELECT_DATA> _list)
    {
        m_RootOfTimeAttack.SetActive(false);
        m_fRemainTimeAttackSec = 0.0f;
        
        bool _bExistSkip = false;
        for(int i = _list.Count, j = 0; j < i; j++)
        {
            SELECT_DATA _data = _list[j];
            UIDistractorSlot _slot = SingletonGameObject<PoolManager>.Instance.Pop<UIDistractorSlot>(CacheTransform);
            _slot.UpdateUI(_data, CheckWrongChoice);
            m_ListSlot.Add(_slot);
            
            // The hint stays off when any entry has a nonzero INDEX together with a positive
            // PRICE.
            if(!_bExistSkip && _data.INDEX != 0 && _data.PRICE > 0) _bExistSkip = true;

            if(_data.TIME > 0)
            {
                // If several entries have a positive TIME, the last one sets both the countdown
                // and m_fTime, the divisor for the gauge.
                m_fRemainTimeAttackSec = m_fTime = _data.TIME;
                m_RootOfTimeAttack.SetActive(true);
                m_SpriteGuage.SetDimensions((int)kGUAGE_MAX, 6);
            }
        }

        m_RootOfHint.SetActive(!_bExistSkip);
        if(m_RootOfHint.activeSelf)
        {
            m_RootOfTip.SetActive(true);
            m_fRemainActiveTimeOfHint = kHINT_ACTIVE_TIME;
        }

        Sort();
        Show();
    }

    /// <summary>
    /// Adds one slot without laying it out. Call UpdateSpinOffUI after all slots are added, so they
    /// are positioned and shown.
    /// </summary>
    public void AddSpinOffSelectUI(int _textCode, System.Enum _callbackEnum, int _consumeItemCode = 0, int _consumeCount = 0)
    {
        UIDistractorSlot _slot = SingletonGameObject<PoolManager>.Instance.Pop<UIDistractorSlot>(CacheTransform);
        _slot.UpdateSpinOffUI(_textCode, _callbackEnum, _consumeItemCode, _consumeCount);
        m_ListSlot.Add(_slot);
    }

    public void UpdateSpinOffUI()
    {
        m_RootOfTimeAttack.SetActive(false);
        m_RootOfHint.SetActive(false);
        
        Sort();
        Show();
    }

    void Sort()
    {
        int _count = m_ListSlot.Count;
        // Centres the column on kSTART_Y. With three slots and kSPACE 100, the half span is 100
        // and the targets are -200, -300 and -400.
        float _halfPosY = (kSPACE * 0.5f) * (_count - 1);
        for(int i = 0; i < _count; ++i)
        {
            Vector3 _toPos = new Vector3(0.0f, kSTART_Y + _halfPosY - (i * kSPACE));
            UIDistractorSlot _sl = m_ListSlot[i];
            // Each slot starts one screen width to the right and tweens to its target. Slot i is
            // delayed by i × kTWEEN_ANI_INTERVAL, so the slots arrive one after another.
            _sl.CacheTransform.localPosition = new Vector3(_toPos.x + SingletonGameObject<GameManager>.Instance.GameScreenSize.x, _toPos.y);
            TweenPosition _tp = TweenPosition.Begin(_sl.CacheGameObject, kTWEEN_ANI_DURATION, _toPos);
            if(i > 0) _tp.delay = kTWEEN_ANI_INTERVAL * i;
        }
    }

    public void OnBtnHint()
    {
        SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Hint);

        int _itemCode = 3000;
        int _itemCount = SingletonObject<DataManager>.Instance.GetItemCount(_itemCode);
        // With none of item 3000 owned, a popup from the episode's character offers the item
        // instead of spending one.
        if(_itemCount == 0)
        {
            int _scriptIndex = SingletonGameObject<ScriptManager>.Instance.GetCurrentScriptIndex();
            EPISODE_DATA _epData = SingletonGameObject<ScriptManager>.Instance.GetEpisodeData(_scriptIndex);
            
            UIUpperBodyPopup _popup = SingletonGameObject<GameManager>.Instance.GetObject<UIUpperBodyPopup>();
            _popup.UpdateUI(600075, _epData.CHA_CODE);
            _popup.UpdateObtainItem(_itemCode);
            _popup.Show();
            return;
        }

        SingletonObject<NetworkManager>.Instance.ReqUseItem(_itemCode, 1, ResUseHint);
    }

    void ResUseHint()
    {
        // [ANALYTICS] 게임참여ui에서 검색이용 로그
        SingletonObject<AnalyticsManager>.Instance.LogEventUseHint(true);

        UIDistractorSlot _selectedSlot = null;
        for(int i = m_ListSlot.Count, j = 0; j < i; j++)
        {
            UIDistractorSlot _slot = m_ListSlot[j];
            int _value = _slot.GetAffectionValue();
            // Picks the highest affection value. On a tie the earlier slot wins, because the
            // comparison is strict.
            if(_selectedSlot == null || _value > _selectedSlot.GetAffectionValue())
            {
                _selectedSlot = _slot;
            }
        }

        if(_selectedSlot == null) return;

        _selectedSlot.UpdateUIForHint();
        m_RootOfHint.SetActive(false);
    }

    void CheckWrongChoice(SELECT_DATA _data)
    {
        // Only lists with a countdown report a wrong choice here, and only for a zero-TIME entry.
        if(m_fRemainTimeAttackSec == 0.0f) return;
        if(_data.TIME != 0) return;

        SingletonGameObject<ScriptManager>.Instance.Notify(ScriptManager.kNOTIFY.WrongChoice);
    }
}
