/*
 * Shows one giftable item with its icon and quantity, and gives it to the current spin-off
 * character when pressed. UpdateUI fills the slot. OnBtn refuses an item already recorded for that
 * character, or one whose TARGET names another character; otherwise it sends a network request.
 * The reply, ResSendGift, records the gift locally and plays the preference effect. When the
 * effect ends the quantity drops by one, and at zero the slot returns itself to the pool with its
 * data nulled, which is how UIGiftList finds the slot to remove.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Bratara;

///==============================
///<summary>
///UI for gift
///</summary>
///==============================
[DisallowMultipleComponent]
public sealed class UIGift : H5Object
{
    #region inspector
    [SerializeField] UISprite m_SpriteIcon;
    [SerializeField] UILabel m_LabelOfQTY;
    [SerializeField] UISprite m_SpriteOfBlock;
    #endregion

    #region memeber var
    int m_nQTY;
    OBJECT_DATA m_Data;
    #endregion

    #region H5Object
    /// <summary>
    /// Clearing m_Data before pooling matters because UIGiftList.RemoveEmptySlot treats a slot
    /// whose GetData returns null as the emptied one.
    /// </summary>
    public override void DisposeObject()
    {
        m_Data = null;

        SingletonGameObject<PoolManager>.Instance.Push<UIGift>(CacheGameObject);        
    } 
    #endregion

    #region custom
    public void UpdateUI(OBJECT_DATA _data, int _qty)
    {
        m_Data = _data;
        m_nQTY = _qty;

        m_LabelOfQTY.text = _qty.ToString();

        m_SpriteIcon.spriteName = "ITEM_" + _data.CODE;
        m_SpriteIcon.MakePixelPerfect();

        // The block sprite is shown only for a targeted item whose TARGET differs from the current
        // spin-off character code; TARGET 0 skips the target check in OnBtn, so any character may
        // receive it.
        m_SpriteOfBlock.enabled = (m_Data.TARGET == 0) || 
                                    (SingletonGameObject<ScriptManager>.Instance.GetSpinOffCharCode() == m_Data.TARGET) ? false : true;

        Show();
    }

    public void OnBtn()
    {
        SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_01);

        int charcode = SingletonGameObject<ScriptManager>.Instance.GetSpinOffCharCode();
        
        // check duplication
        Dictionary<int, List<int>> d = SingletonObject<DataManager>.Instance.GetGameData().GIFTS;
        List<int> l;
        if (d.TryGetValue(charcode, out l) == true)
        {
            // A code already in this character's gift list shows toast 600227 and sends nothing.
            if (l.Contains(m_Data.CODE) == true)
            {
                SingletonGameObject<PoolManager>.Instance.Pop<UIToast>().Show(600227);
                return;
            }
        }

        // check target
        if (m_Data.TARGET != 0)
        {
            if (charcode != (m_Data.TARGET))
            {
                // The name text key is TARGET modulo 10, e.g. TARGET 23 gives key 3; the first
                // character of that text is removed before it is formatted into toast 600124.
                int correctCharCode = m_Data.TARGET % 10;
                string charName = SingletonGameObject<TextManager>.Instance.GetText(correctCharCode).Remove(0,1);
                string str = SingletonGameObject<TextManager>.Instance.GetTextFormat(600124, charName);
                SingletonGameObject<PoolManager>.Instance.Pop<UIToast>().Show(str);
                
                return;
            }
        }        

        // communicate network
        SingletonObject<NetworkManager>.Instance.ReqSendGift(charcode, m_Data, ResSendGift);
    }

    void ResSendGift()
    {
        SingletonGameObject<GameManager>.Instance.Push<UIPreferenceDegreeEffect>(Constants.kPREFAB_UI_PREFERENCE_DEGREE_EFFECT, null);

        int charcode = SingletonGameObject<ScriptManager>.Instance.GetSpinOffCharCode();

        Dictionary<int, List<int>> d = SingletonObject<DataManager>.Instance.GetGameData().GIFTS;
        List<int> l;

        // Creating the per-character list on first use and adding the code to it is what makes
        // OnBtn's duplicate check refuse this item for this character afterwards.
        if (d.TryGetValue(charcode, out l) == false)
        {
            l = new List<int>();
            d.Add(charcode, l);
        }

        l.Add(m_Data.CODE);

        UIPreferenceDegreeEffect effect = SingletonGameObject<GameManager>.Instance.GetObject<UIPreferenceDegreeEffect>();
        effect.UpdateUI(charcode, m_Data.VALUE,
            () => {
                if (m_Data.OPEN_INDEX != 0)
                {
                    SingletonGameObject<GameManager>.Instance.Hide<UIMemoryPopup>();

                    SingletonGameObject<ScriptManager>.Instance.PrepareEpisode(ScriptManager.kEPISODE_TYPE.Gift);
                    SingletonGameObject<ScriptManager>.Instance.StartEpisode();
                }
                else
                {
                    // refresh story talk
                    SingletonGameObject<GameManager>.Instance.Notify<UIMemoryPopup>(UIMemoryPopup.kNOTIFY.RefreshGiftTalk);
                }

                // This runs only after the effect completes. At zero the slot is disposed before
                // RefreshList is sent, so its data is already null when UIGiftList handles the
                // notification.
                if (--m_nQTY == 0)
                {
                    DisposeObject();
                    SingletonGameObject<GameManager>.Instance.Notify<UIGiftList>(UIGiftList.kNOTIFY.RefreshList);
                }
                else
                {
                    m_LabelOfQTY.text = m_nQTY.ToString();
                }

                // check changing point for preference degree
                SingletonGameObject<GameManager>.Instance.Notify<UILobby>(UILobby.kNOTIFY.RefreshPreferenceDegree);
            });
    }   

    public OBJECT_DATA GetData()
    {
        return m_Data;
    }
    #endregion
}
