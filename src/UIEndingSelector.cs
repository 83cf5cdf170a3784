/*
 * Lists the endings whose conditions are met and starts the chosen one as an Ending episode, then
 * closes itself.
 */
using System;
using Bratara;
using UnityEngine;

public sealed class UIEndingSelector : H5Layer
{
    [SerializeField] private GameObject[] m_RootOfEnding;

    #region Override Methods
    public override void DisposeObject()
    {

    }
  
    public override void Initialization()
    {
        base.Initialization();

        EscapeEvent = true;

        UpdateUI();
        
        Show();
    }

    public override void OnEscapeEvent()
    {
        SoundManager.Instance.PlayEffect(kSOUND_EFFECT.Touch_02);
        GameManager.Instance.Pop<UIEndingSelector>();
    }
    #endregion

    #region Private Methods
    private void UpdateUI()
    {
        // Slot i of m_RootOfEnding matches the i-th value of kCHAR_CODE in the order
        // Enum.GetValues returns, so the array needs at least as many entries as the enum.
        Array arr = Enum.GetValues(typeof(kCHAR_CODE));
        
        int nCount = arr.Length;
        for (int i = 0; i < nCount; ++i)
        {
            int nCharCode = (int)arr.GetValue(i);
            // The character code doubles as the item code whose count feeds the ending condition.
            int nCount2 = DataManager.Instance.GetItemCount(nCharCode);
            bool bCondition = ScriptManager.Instance.IsEndingCondition(nCharCode, nCount2);
            m_RootOfEnding[i].SetActive(bCondition);
        }
    }
    #endregion

    #region Button Events
    public void OnBtnNormal()
    {
        // Code 0 picks the normal ending; the other buttons pass 101 to 105, which
        // UIFinishedEnding reads back through GetSpinOffCharCode.
        PlayEnding(0);
    }

    public void OnBtnYS()
    {
        PlayEnding(101);
    }

    public void OnBtnSW()
    {
        PlayEnding(102);
    }

    public void OnBtnJK()
    {
        PlayEnding(103);
    }

    public void OnBtnYH()
    {
        PlayEnding(104);
    }

    public void OnBtnSM()
    {
        PlayEnding(105);
    }

    private void PlayEnding(int _charCode)
    {
        SoundManager.Instance.PlayEffect(kSOUND_EFFECT.Touch_01);

        // The episode is prepared, given its spin-off code and started before this layer pops.
        ScriptManager.Instance.PrepareEpisode(ScriptManager.kEPISODE_TYPE.Ending);
        ScriptManager.Instance.SetSpinOffCharCode(_charCode);
        ScriptManager.Instance.StartEpisode();

        GameManager.Instance.Pop<UIEndingSelector>();
    }
    #endregion
}
