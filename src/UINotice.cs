/*
 * Lists the server's notices as stacked slots in a scroll view and restacks them when a slot
 * reports its height. Initialization creates one slot per NOTICE entry. A later UpdateHeight
 * notification repositions every slot from the measured texture heights, and closing disposes the
 * slots and notifies UITitle with ExitNotice.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Bratara;

public class UINotice : H5Layer
{
    public enum kNOTIFY
    {
        UpdateHeight = 0,
    }

    [SerializeField]
    private GameObject m_PrefabNoticeSlot = null;
    [SerializeField]
    private UILabel m_LabelExplain = null;
    [SerializeField]
    private UIScrollView m_Scrollview = null;

    private List<UINoticeSlot> m_ListSlot = new List<UINoticeSlot>();

    public UINotice() { }

    public override void DisposeObject()
    {
        int count = this.m_ListSlot.Count;
        for (int i = 0; i < count; i++)
        {
            this.m_ListSlot[i].DisposeObject();
        }
        this.m_ListSlot.Clear();
        this.m_ListSlot = null;

        SingletonGameObject<GameManager>.Instance.Notify<UITitle>(UITitle.kNOTIFY.ExitNotice);
    }

    public override void Initialization()
    {
        base.Initialization();

        this.EscapeEvent = true;
        List<NOTICE_DATA> list = SingletonObject<DataManager>.Instance.ServerData.NOTICE;
        int count = list.Count;
        for (int i = 0; i < count; i++)
        {
            GameObject prefabSlot = NGUITools.AddChild(m_Scrollview.gameObject, this.m_PrefabNoticeSlot);
            UINoticeSlot slot = prefabSlot.GetComponent<UINoticeSlot>();
            this.m_ListSlot.Add(slot);
            slot.UpdateUI(list[i]);
        }

        // Called after all slots are added so the view starts from its reset position.
        this.m_Scrollview.ResetPosition();
    }

    public override void OnEscapeEvent()
    {
        SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_02);

        SingletonGameObject<GameManager>.Instance.Pop<UINotice>();
    }

    public override void Notify(Enum _value)
    {
        kNOTIFY val = _value.Parse<kNOTIFY>();
        switch (val)
        {
            case kNOTIFY.UpdateHeight:
                this.UpdateSlotHeight();
                break;
        }
    }

    /// <summary>
    /// Every slot is first put back at the origin, then each nonzero texture height pushes all
    /// later slots down by that amount, so the offsets add up. Heights 100, 0, 50 give y = 0, -100,
    /// -100, because the last slot's height moves nothing. The reset makes repeated calls give the
    /// same result.
    /// </summary>
    private void UpdateSlotHeight()
    {
        int count = this.m_ListSlot.Count;
        for (int i = 0; i < count; i++)
        {
            this.m_ListSlot[i].CacheTransform.localPosition = Vector3.zero;
            // Names are the zero-padded index, e.g. 03.
            this.m_ListSlot[i].name = i.ToString("00");
        }

        for (int i = 0; i < count; i++)
        {
            UINoticeSlot slot = this.m_ListSlot[i];
            int textureHeight = slot.GetTextureHeight();
            if (textureHeight == 0) continue;

            for (int j = i + 1; j < count; j++)
            {
                this.m_ListSlot[j].CacheTransform.localPosition -= new Vector3(0.0f, (float)textureHeight);
            }
        }
    }
}
