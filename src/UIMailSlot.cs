/*
 * Shows one mail as a pooled list row. UpdateUI stores the MAIL_DATA, fills in a title and a
 * one-line preview, shows the new marker while OPEN_DT is 0, and activates the row. For TYPE 0 the
 * text comes from the mail itself; types 1 to 3 use fixed text ids. A tap asks the server to open
 * the mail. On success it clears the marker, stamps OPEN_DT and pushes UIMailPopup with the same
 * data. DisposeObject clears the data and hands the object back to PoolManager.
 */
using System;
using System.Text;
using UnityEngine;
using Bratara;

public sealed class UIMailSlot : H5Object
{
    [SerializeField]
    private UILabel m_LabelOfTitle = null;
    [SerializeField]
    private UILabel m_LabelOfDesc = null;
    /// <summary>
    /// The longest preview, in characters, before it is cut and "..." is added.
    /// </summary>
    [SerializeField]
    private int kSUB_STRING_LENGTH = 50;
    [SerializeField]
    private GameObject m_RootOfNew = null;

    private MAIL_DATA m_MailData;

    public UIMailSlot() { }

    public override void DisposeObject()
    {
        this.m_MailData = null;

        // The row is returned to the pool rather than destroyed, which is why UpdateUI reactivates
        // the object.
        SingletonGameObject<PoolManager>.Instance.Push<UIMailSlot>(this.CacheGameObject);
    }

    public void UpdateUI(MAIL_DATA _data)
    {
        this.m_MailData = _data;

        this.UpdateTitle();
        this.UpdateMessage();

        // New 체크
        this.m_RootOfNew.SetActive(this.m_MailData.OPEN_DT == 0 ? true : false);

        this.CacheGameObject.SetActive(true);
    }

    private void UpdateTitle()
    {
        string title = string.Empty;
        // Any TYPE other than 0 to 3 leaves the title empty.
        switch(this.m_MailData.TYPE)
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
        // "[000000]" sets the text color to black and "[-]" restores the previous color.
        sb.Append("[000000]");
        sb.Append(title);
        sb.Append("[-]");

        this.m_LabelOfTitle.text = sb.ToString();
    }

    private void UpdateMessage()
    {
        string message = string.Empty;
        switch (this.m_MailData.TYPE)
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

        // 한줄만 보이기 전처리
        string[] split;
        // Only the text before the first newline is kept. For example, "Hi\nThere" becomes "Hi".
        split = message.Split('\n');
        message = split == null || split.Length == 0 ? message : split[0];

        // For example, with a limit of 50, a 60-character line becomes its first 50 characters
        // plus "...", which is 53 characters in all.
        if (message.Length > kSUB_STRING_LENGTH) message = message.Substring(0, this.kSUB_STRING_LENGTH) + "...";

        StringBuilder sb = new StringBuilder();
        sb.Append("[000000]");
        sb.Append(message);
        sb.Append("[-]");

        this.m_LabelOfDesc.text = sb.ToString();
    }

    public void OnBtnShow()
    {
        SingletonObject<NetworkManager>.Instance.ReqOpenMail(this.m_MailData, () =>
        {
            this.m_RootOfNew.SetActive(false);
            // Stamping OPEN_DT locally means a later UpdateUI with this data hides the new marker.
            this.m_MailData.OPEN_DT = SingletonObject<NetworkManager>.Instance.GetCurrentUTCTime();

            SingletonGameObject<GameManager>.Instance.Push<UIMailPopup>(Constants.kPREFAB_UI_MAIL_POPUP);
            // The popup is looked up after Push and given this slot's mail data.
            UIMailPopup popup = SingletonGameObject<GameManager>.Instance.GetObject<UIMailPopup>();
            popup.UpdateUI(this.m_MailData);
        });
    }
}
