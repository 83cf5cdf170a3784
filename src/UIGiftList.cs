/*
 * Fills a grid popup with one pooled UIGift slot per owned item and closes gaps as slots empty
 * out. Initialization builds the slots once from the item data. A RefreshList notification, sent
 * by a slot that has just disposed itself, drops that slot from the list and slides the later ones
 * over. The description label is shown whenever no slots remain.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Bratara;

///==============================
///<summary>
///gift list popup
///</summary>
///==============================
[DisallowMultipleComponent]
public sealed class UIGiftList : H5Layer
{
    #region inspector
    [SerializeField] UIScrollView m_ScrollView;
    [SerializeField] UIGrid m_Grid;
    [SerializeField] UILabel m_LabelDesc;
    #endregion

    #region memeber var
    List<UIGift> m_List = new List<UIGift>();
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

        UpdateUI();
    }

    public override void Notify(Enum _value)
    {
        kNOTIFY notifyType = _value.Parse<kNOTIFY>();

        switch (notifyType)
        {
            case kNOTIFY.RefreshList:
                {
                    RemoveEmptySlot();
                    break;
                }
        }
    }  
    #endregion

    #region custom
    void UpdateUI()
    {
        List<OBJECT_DATA> l = SingletonObject<DataManager>.Instance.ObjectData;
        for (int i = 0, icnt = l.Count; i < icnt; ++i)
        {
            OBJECT_DATA data = l[i];

            // Integer division groups codes by thousands, so codes 9000 to 9999 are skipped: 9012
            // / 1000 is 9, while 1012 / 1000 is 1 and is kept.
            if ((data.CODE / 1000) == 9)
            {
                continue;
            }

            int qty = SingletonObject<DataManager>.Instance.GetItemCount(data.CODE);
            // Items with no owned count get no slot.
            if (qty <= 0)
            {
                continue;
            }

            UIGift slot = SingletonGameObject<PoolManager>.Instance.Pop<UIGift>(m_Grid.transform);
            slot.UpdateUI(data, qty);

            m_List.Add(slot);
        }

        // refresh empty desc
        m_LabelDesc.enabled = (m_List.Count == 0) ? true : false;
    }

    void RemoveEmptySlot()
    {
        // Only the first slot with null data is removed per call. The inner loop shifts that slot
        // and every slot after it left by one cell width, so the following slots close the gap.
        int emptySlotIndex = -1;
        for (int i = 0, icnt = m_List.Count; i < icnt; ++i)
        {
            UIGift obj = m_List[i];
            if (obj.GetData() != null)
            {
                continue;
            }

            emptySlotIndex = i;
            // moving other slot
            for (int j = i; j < icnt; ++j)
            {
                m_List[j].CacheTransform.localPosition -= new Vector3(m_Grid.cellWidth, 0f);
            }

            break;
        }

        // remove from list
        if (emptySlotIndex != -1)
        {
            m_List.RemoveAt(emptySlotIndex);
        }

        if (m_List.Count == 0)
        {
            m_LabelDesc.enabled = true;
        }
    }
    #endregion

    #region enum, struct
    public enum kNOTIFY
    {
        RefreshList,
    }
    #endregion    
}
