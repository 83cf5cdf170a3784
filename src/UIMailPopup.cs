/*
 * Shows one mail in a popup with its title, message, expiry and reward items laid out as pooled
 * slots, and lets the player claim or delete it. UpdateUI fills the view from a MAIL_DATA. The
 * confirm button either starts the ObtainReward coroutine, when unclaimed rewards are shown, or
 * asks NetworkManager to remove the mail. ObtainReward turns the special reward codes into
 * concrete items, pausing for a character pick that arrives through Notify, then sends one claim
 * request. When the claim succeeds, the mail is marked obtained locally and the view is rebuilt,
 * so slots appear blacked out and the button changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Bratara;

public sealed class UIMailPopup : H5Layer
{
    /// <summary>
    /// NonSelect cancels a pending claim; each other value sets a character index from 101 to 105,
    /// in declaration order, which ObtainReward is waiting for.
    /// </summary>
    public enum kNOTIFY
    {
        NonSelect = 0,
        SelectYS,
        SelectSY,
        SelectJK,
        SelectYH,
        SelectSM,
    }

    [SerializeField]
    private UIScrollView m_ScrollView = null;
    [SerializeField]
    private UILabel m_LabelOfTitle = null;
    [SerializeField]
    private UILabel m_LabelOfMessage = null;
    [SerializeField]
    private UILabel m_LabelOfExpire = null;
    [SerializeField]
    private UILabel m_LabelOfButton = null;

    private MAIL_DATA m_MailData;
    private List<UIItemSlot> m_ListOfItemSlot = new List<UIItemSlot>();
    /// <summary>
    /// 0 means no character picked yet; ObtainReward resets it to 0 and polls until Notify writes a
    /// nonzero index.
    /// </summary>
    private int m_nCharIndex = 0;

    public UIMailPopup() { }

    /// <summary>
    /// Returns the pooled slots, drops the mail reference and tells UILobby to run CheckNewMail.
    /// </summary>
    public override void DisposeObject()
    {
        this.DisposeSlot();
        this.m_MailData = null;

        // 메일 체크
        SingletonGameObject<GameManager>.Instance.Notify<UILobby>(UILobby.kNOTIFY.CheckNewMail);
    }

    public override void Initialization()
    {
        base.Initialization();
        this.EscapeEvent = true;
    }

    public override void OnEscapeEvent()
    {
        SingletonGameObject<GameManager>.Instance.Pop<UIMailPopup>();
    }

    public override void Notify(Enum _value)
    {
        switch (_value.Parse<UIMailPopup.kNOTIFY>())
        {
            case UIMailPopup.kNOTIFY.NonSelect:
                // Stopping by name works because OnBtnConfirm starts the coroutine with the same
                // string; this abandons a claim still waiting for a character pick, so no request
                // is sent.
                StopCoroutine("ObtainReward");
                break;
            case UIMailPopup.kNOTIFY.SelectYS:
                m_nCharIndex = 101;
                break;
            case UIMailPopup.kNOTIFY.SelectSY:
                m_nCharIndex = 102;
                break;
            case UIMailPopup.kNOTIFY.SelectJK:
                m_nCharIndex = 103;
                break;
            case UIMailPopup.kNOTIFY.SelectYH:
                m_nCharIndex = 104;
                break;
            case UIMailPopup.kNOTIFY.SelectSM:
                m_nCharIndex = 105;
                break;
        }
    }

    /// <summary>
    /// Each slot is disposed before the list is cleared; UpdateUI only appends, so this must run
    /// before refilling or old slots would stay in the list and on screen.
    /// </summary>
    private void DisposeSlot()
    {
        int len = this.m_ListOfItemSlot.Count;
        for (int i = 0; i < len; i++)
        {
            this.m_ListOfItemSlot[i].DisposeObject();
        }
        this.m_ListOfItemSlot.Clear();
    }

    /// <summary>
    /// Expects an empty slot list; a caller rebuilding an existing view calls DisposeSlot first, as
    /// ReqObtainMail does.
    /// </summary>
    public void UpdateUI(MAIL_DATA _data)
    {
        this.m_MailData = _data;

        this.UpdateTitle();
        this.UpdateMessage();

        // 만료 날짜
        if (m_MailData.STDT != 0 && m_MailData.EDDT != 0)
        {
            string message = SingletonGameObject<TextManager>.Instance.GetText(911004);
            DateTime dt = SingletonObject<UtilManager>.Instance.ParseToLocalTime(m_MailData.EDDT);
            this.m_LabelOfExpire.text = string.Format(message, dt.ToString("yyyy-MM-dd HH:mm:ss"));
        }
        else
        {
            this.m_LabelOfExpire.text = string.Empty;
        }

        // 보상
        if (this.m_MailData.REWARD != null)
        {
            int count = this.m_MailData.REWARD.Count;
            for (int i = 0; i < count; i++)
            {
                ITEM_DATA data = this.m_MailData.REWARD[i];
                // When IsReviewiOS returns true, items with code 6000 get no slot; if that leaves
                // no slots, the button shows Close and confirming removes the mail instead of
                // claiming it.
                if (SingletonObject<DataManager>.Instance.IsReviewiOS() && data.ITEM_CODE == 6000)
                {
                    continue;
                }


                UIItemSlot slot = SingletonGameObject<PoolManager>.Instance.Pop<UIItemSlot>(m_ScrollView.transform);
                slot.UpdateUI(data);
                // A nonzero OBTAIN_DT marks the mail as already claimed, so its items are shown
                // blacked out.
                slot.SetBlackOut(this.m_MailData.OBTAIN_DT == 0 ? false : true);
                this.m_ListOfItemSlot.Add(slot);
            }

            count = this.m_ListOfItemSlot.Count;

            // Above four slots they start at x = -180 and step 110 to the right without centring;
            // four or fewer are centred on x = 0.
            if (count > 4)
            {
                for (int i = 0; i < count; i++)
                {
                    this.m_ListOfItemSlot[i].CacheTransform.localPosition = new Vector3(-180.0f + (i * 110.0f), -300.0f);
                }
            }
            else
            {
                // Odd counts put the middle slot on 0, even counts straddle it: 3 slots give fX =
                // -110 and x = -110, 0, 110; 4 slots give fX = 55 - 220 = -165 and x = -165, -55,
                // 55, 165. With 0 slots the loop does nothing.
                float fX = count % 2 != 0 ? (count / 2) * -110.0f : 55.0f - (count / 2) * 110.0f;

                for (int i = 0; i < count; i++)
                {
                    this.m_ListOfItemSlot[i].CacheTransform.localPosition = new Vector3(fX + (i * 110.0f), -300.0f);
                }
            }

        }

        // OnBtnConfirm tests the same condition, so the label and the action it triggers always
        // agree.
        if (this.m_ListOfItemSlot.Count != 0 && m_MailData.OBTAIN_DT == 0)
        {
            this.m_LabelOfButton.text = SingletonGameObject<TextManager>.Instance.GetText(911005);//Reward Receive
        }
        else
        {
            this.m_LabelOfButton.text = SingletonGameObject<TextManager>.Instance.GetText(911003);//Close
        }

    }

    private void UpdateTitle()
    {
        string title = string.Empty;
        // TYPE 0 shows the mail's own TITLE, types 1 to 3 use fixed texts, and any other TYPE
        // leaves the title empty.
        switch (m_MailData.TYPE)
        {
            case 0:
                title = this.m_MailData.TITLE;
                break;
            case 1:
                title = SingletonGameObject<TextManager>.Instance.GetText(911010);
                break;
            case 2:
                title = SingletonGameObject<TextManager>.Instance.GetText(800035);
                break;
            case 3:
                title = SingletonGameObject<TextManager>.Instance.GetText(900026);
                break;
        }

        StringBuilder sb = new StringBuilder();
        // The NGUI colour tag renders the text in black and [-] closes it.
        sb.Append("[000000]");
        sb.Append(title);
        sb.Append("[-]");
        this.m_LabelOfTitle.text = sb.ToString();
    }

    private void UpdateMessage()
    {
        string message = string.Empty;
        // Same TYPE cases as UpdateTitle, using MESSAGE or fixed texts, with the same black colour
        // wrapping.
        switch (m_MailData.TYPE)
        {
            case 0:
                message = this.m_MailData.MESSAGE;
                break;
            case 1:
                message = SingletonGameObject<TextManager>.Instance.GetText(911011);
                break;
            case 2:
                message = SingletonGameObject<TextManager>.Instance.GetText(800036);
                break;
            case 3:
                message = SingletonGameObject<TextManager>.Instance.GetText(900027);
                break;
        }

        StringBuilder sb = new StringBuilder();
        sb.Append("[000000]");
        sb.Append(message);
        sb.Append("[-]");
        this.m_LabelOfMessage.text = sb.ToString();
    }

    #region Button Event
    public void OnBtnConfirm()
    {
        if (this.m_ListOfItemSlot.Count != 0 && m_MailData.OBTAIN_DT == 0)
        {
            // Claims run as a coroutine because a character pick may need to wait across frames.
            StartCoroutine("ObtainReward");
        }
        else
        {
            // Mail that is already claimed or shows no reward slots is removed outright.
            SingletonObject<NetworkManager>.Instance.ReqRemoveMail(this.m_MailData);
        }
    }
    #endregion Button Event

    /// <summary>
    /// Builds the single list sent to the server: ordinary rewards as they are, and codes 9112,
    /// 9110 and 9111 replaced by the items they resolve to. Each special code is looked up with
    /// Find, so only its first entry in REWARD counts. Every path ends in exactly one ReqObtainMail
    /// call unless the coroutine is stopped first.
    /// </summary>
    private IEnumerator ObtainReward()
    {
        List<ITEM_DATA> rewardList = new List<ITEM_DATA>();
        int len = this.m_MailData.REWARD.Count;
        for (int i = 0; i < len; i++)
        {
            ITEM_DATA foundData = this.m_MailData.REWARD[i];

            // The special codes are left out here and re-added below as concrete items.
            if (foundData.ITEM_CODE == 9112)
            {
                continue;
            }
            if (foundData.ITEM_CODE == 9110)
            {
                continue;
            }
            if (foundData.ITEM_CODE == 9111)
            {
                continue;
            }

            rewardList.Add(foundData);
        }

        ///////////////////////////////////////////////
        // 보상 아이템 캐릭터 고르기
        ///////////////////////////////////////////////
        ITEM_DATA data = this.m_MailData.REWARD.Find(delegate (ITEM_DATA foundData)
        {
            return foundData.ITEM_CODE == 9112;
        });
        if (data != null)
        {
            // Reset before pushing UIMailSelect so an index from an earlier pick cannot end the
            // wait early; Notify sets it when the player chooses.
            m_nCharIndex = 0;
            SingletonGameObject<GameManager>.Instance.Push<UIMailSelect>(Constants.kPREFAB_UI_MAIL_SELECT);
            while (m_nCharIndex == 0)
            {
                yield return null;
            }

            // The chosen index is matched against OBJECT_DATA.TARGET, and one item of the matching
            // CODE is granted. If nothing matches, the pick adds no item and the claim goes on
            // without it.
            OBJECT_DATA result = SingletonObject<DataManager>.Instance.ObjectData.Find(delegate (OBJECT_DATA d)
            {
                return d.TARGET == m_nCharIndex;
            });
            if (result != null)
            {
                ITEM_DATA obtain = new ITEM_DATA();
                obtain.ITEM_CODE = result.CODE;
                obtain.QTY = 1;
                rewardList.Add(obtain);
            }
        }

        ///////////////////////////////////////////////
        // 복도 퍼즐
        ///////////////////////////////////////////////
        List<ITEM_DATA> rndGiftList = new List<ITEM_DATA>();
        data = this.m_MailData.REWARD.Find(delegate (ITEM_DATA foundData)
        {
            return foundData.ITEM_CODE == 9110;
        });
        if (data != null)
        {
            // QTY is the number of separate rolls; each roll becomes its own item in both the
            // claim list and the list shown afterwards.
            int count = data.QTY;
            for (int i = 0; i < count; ++i)
            {
                OBJECT_RAND_DATA rndData = SingletonObject<DataManager>.Instance.GetObjectRandData(data.ITEM_CODE);

                ITEM_DATA itemData = new ITEM_DATA();
                itemData.ITEM_CODE = rndData.ITEM_CODE;
                itemData.QTY = rndData.QTY;
                rewardList.Add(itemData);

                rndGiftList.Add(itemData);
            }

            // A hallway gift in the same mail is rolled below and claimed in the same request.
            if (!this.m_MailData.REWARD.Exists(delegate (ITEM_DATA foundData) { return foundData.ITEM_CODE == 9111; }))
            {
                // Without a 9111 entry the claim is sent now, and the rolled items are shown in
                // UIHallwayReward only after the server confirms.
                ReqObtainMail(rewardList, () => 
                {
                    SingletonGameObject<GameManager>.Instance.Push<UIHallwayReward>(Constants.kPREFAB_UI_HALL_WAY_REWARD);
                    UIHallwayReward objReward = SingletonGameObject<GameManager>.Instance.GetObject<UIHallwayReward>();
                    objReward.UpdateUI(rndGiftList);
                });
                yield break;
            }

        }

        ///////////////////////////////////////////////
        // 복도 선물
        ///////////////////////////////////////////////
        data = this.m_MailData.REWARD.Find(delegate (ITEM_DATA foundData)
        {
            return foundData.ITEM_CODE == 9111;
        });
        if (data != null)
        {
            // Rolls append to the same lists as any 9110 rolls, so a mail holding both shows all
            // of them in one UIHallwayReward.
            int count = data.QTY;
            for (int i = 0; i < count; ++i)
            {
                OBJECT_RAND_DATA rndData = SingletonObject<DataManager>.Instance.GetObjectRandData(9111);

                ITEM_DATA itemData = new ITEM_DATA();
                itemData.ITEM_CODE = rndData.ITEM_CODE;
                itemData.QTY = rndData.QTY;
                rewardList.Add(itemData);

                rndGiftList.Add(itemData);
            }

            ReqObtainMail(rewardList, () => 
            {
                SingletonGameObject<GameManager>.Instance.Push<UIHallwayReward>(Constants.kPREFAB_UI_HALL_WAY_REWARD);
                UIHallwayReward objReward = SingletonGameObject<GameManager>.Instance.GetObject<UIHallwayReward>();
                objReward.UpdateUI(rndGiftList);
            });
            yield break;

        }

        // Reached only when neither 9110 nor 9111 is present.
        ReqObtainMail(rewardList, null);
    }

    /// <summary>
    /// The success callback sets OBTAIN_DT to 1 locally so the rebuilt view shows blacked-out slots
    /// and a Close button. It then asks UIWardrobe to refresh, and only after that runs _callback.
    /// </summary>
    private void ReqObtainMail(List<ITEM_DATA> _rewardList, Action _callback = null)
    {
        SingletonObject<NetworkManager>.Instance.ReqObtainMail(this.m_MailData, _rewardList, () =>
        {
            this.m_MailData.OBTAIN_DT = 1;

            this.DisposeSlot();
            this.UpdateUI(this.m_MailData);

            // 인벤 갱신
            SingletonGameObject<GameManager>.Instance.Notify<UIWardrobe>(UIWardrobe.kNOTIFY.Refresh);
            if (_callback != null)
            {
                _callback();
            }
        });
    }
}
