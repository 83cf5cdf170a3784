/*
 * A popup with a title and subtitle. Its escape key either runs the cancel handler or, in
 * hide-only mode, just hides the popup with the cancel sound. Both UpdateUI overloads clear
 * hide-only mode, so SetHideOnlyEscapeEvent has to be called after UpdateUI.
 */
using UnityEngine;

public sealed class UISubTitlePopup : UIBasedPopup
{
    [SerializeField] private UILabel m_LabelSubTitle = null;

    private bool m_bHideOnly = false;

    public override void Initialization()
    {
        base.Initialization();

        EscapeEvent = true;

        Hide();
    }

    public override void OnEscapeEvent()
    {
        if (m_bHideOnly)
        {
            // The sound is played here because Hide alone plays none; the other branch gets its
            // sound from OnBtnCancel.
            Bratara.SingletonGameObject<Bratara.SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_02);
            Hide();
        }
        else
        {
            OnBtnCancel();
        }
    }

    public override void Show()
    {
        // Buttons are sorted before base.Show displays the popup.
        SortButton();

        base.Show();
    }

    public void UpdateUI(int _titleTextCode, int _subTitleTextCode)
    {
        m_bHideOnly = false;

        string title = Bratara.SingletonGameObject<TextManager>.Instance.GetText(_titleTextCode);
        string subtitle = Bratara.SingletonGameObject<TextManager>.Instance.GetText(_subTitleTextCode);

        UpdateUI(title, subtitle);
    }

    public void UpdateUI(string _title, string _subTitle)
    {
        m_bHideOnly = false;

        m_LabelTitle.text = _title;
        m_LabelSubTitle.text = _subTitle;
    }

    public void SetHideOnlyEscapeEvent(bool _use)
    {
        m_bHideOnly = _use;
    }

    public override void OnBtnConfirm()
    {
        Bratara.SingletonGameObject<Bratara.SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_01);

        base.OnBtnConfirm();
    }

    public override void OnBtnCancel()
    {
        Bratara.SingletonGameObject<Bratara.SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_02);

        base.OnBtnCancel();
    }
}
