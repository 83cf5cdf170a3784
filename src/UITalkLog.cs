/*
 * Lists the saved talk lines in a scroll view. UpdateUI takes one pooled slot per entry, newest
 * first, and a coroutine then stacks the slots upward from y = −400 by each slot's height, so the
 * newest line sits lowest. DisposeObject returns each slot through the slot's own DisposeObject,
 * and escape closes the layer.
 */
using UnityEngine;
using Bratara;
public sealed class UITalkLog : Bratara.H5Layer
{
    [SerializeField]
    private UIScrollView m_ScrollView = null;
    [SerializeField]
    private float kINTERVAL_HEIGHT = 20.0f;

    private System.Collections.Generic.List<UITalkLogSlot> m_List = new System.Collections.Generic.List<UITalkLogSlot>();
    public UITalkLog() : base() { }
    public override void DisposeObject()
    {
        for (int i = 0, max = m_List.Count; i < max; ++i)
        {
            m_List[i].DisposeObject();
        }
        m_List.Clear();
    }
    #region << CyclusManager Method >>
    public override void Initialization()
    {
        base.Initialization();

        EscapeEvent = true;
    }
    public override void OnEscapeEvent()
    {
        SoundManager.Instance.PlayEffect(kSOUND_EFFECT.Touch_01);
        GameManager.Instance.Pop<UITalkLog>();
    }
    #endregion
    public void UpdateUI(System.Collections.Generic.IList<TALK_LOG_DATA> _logList)
    {
        int nListSize = _logList.Count;
        for (int i = nListSize - 1; i >= 0; --i)
        {
            TALK_LOG_DATA temp = _logList[i];
            UITalkLogSlot clone = PoolManager.Instance.Pop<UITalkLogSlot>(m_ScrollView.transform);
            clone.UpdateUI(temp.NAME_CODE, temp.TALK);
            m_List.Add(clone);
        }
        StartCoroutine(SortList());
    }
    private System.Collections.IEnumerator SortList()
    {
        yield return null;

        float fixedY = 0.0f;

        int len = m_List.Count;
        for (int i = 0; i < len; ++i)
        {
            UITalkLogSlot slot = m_List[i];
            // Each slot sits above the previous one by that slot's collider height, which includes
            // kINTERVAL_HEIGHT. Heights of 60 and 80 give y = −400, −340 and −260.
            slot.CacheTransform.localPosition = new Vector3(0f, -400f + fixedY);
            slot.Show(); // 아래 GetHeight 활용해야 함으로 NGUI 호출이 선행되어야 한다
            slot.UpdateCollider(kINTERVAL_HEIGHT);
            fixedY += slot.GetHeight();
        }

        m_ScrollView.ResetPosition();
    }
};
