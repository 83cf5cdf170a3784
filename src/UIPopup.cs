/*
 * A generic title popup. Its buttons play sounds, and UILobby is told to update its particle
 * system after every show, confirm, cancel and forced hide. Escape normally acts as the cancel
 * button, but SetIgnoreEscapeEvent can make it simply hide the popup instead.
 */
using UnityEngine;

public class UIPopup : UIBasedPopup
{
    /// <summary>
    /// Cleared by UpdateUI(string), so SetIgnoreEscapeEvent must be called after UpdateUI to take
    /// effect.
    /// </summary>
    private bool m_bIgnoreEscapeEvent = false;

    public override void Initialization()
    {
        base.Initialization();

        EscapeEvent = true;

        Hide();
    }

    public override void OnEscapeEvent()
    {
        if (m_bIgnoreEscapeEvent)
        {
            // Calling base.Hide skips OnBtnCancel, so no cancel action runs and no sound plays on
            // this path.
            base.Hide();
            Bratara.SingletonGameObject<Bratara.GameManager>.Instance.Notify<UILobby>(UILobby.kNOTIFY.UpdateParticleSystem);
        }
        else
        {
            OnBtnCancel();
        }
    }

    public override void Show()
    {
        SortButton();

        base.Show();

        Bratara.SingletonGameObject<Bratara.GameManager>.Instance.Notify<UILobby>(UILobby.kNOTIFY.UpdateParticleSystem);
    }

    public void UpdateUI(int _titleTextCode)
    {
        string title = Bratara.SingletonGameObject<TextManager>.Instance.GetText(_titleTextCode);

        UpdateUI(title);
    }

    public void UpdateUI(string _text)
    {
        // Both buttons are reset with false, null and 0 before the title is set, so callers
        // configure the buttons after this call.
        UpdateConfirmBtn(false, null, 0);
        UpdateCancelBtn(false, null, 0);

        m_LabelTitle.text = _text;

        m_bIgnoreEscapeEvent = false;
    }

    public override void OnBtnCancel()
    {
        Bratara.SingletonGameObject<Bratara.SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_02);

        base.OnBtnCancel();

        Bratara.SingletonGameObject<Bratara.GameManager>.Instance.Notify<UILobby>(UILobby.kNOTIFY.UpdateParticleSystem);
    }

    public override void OnBtnConfirm()
    {
        Bratara.SingletonGameObject<Bratara.SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_01);

        base.OnBtnConfirm();

        Bratara.SingletonGameObject<Bratara.GameManager>.Instance.Notify<UILobby>(UILobby.kNOTIFY.UpdateParticleSystem);
    }

    public void SetIgnoreEscapeEvent(bool _ignore)
    {
        m_bIgnoreEscapeEvent = _ignore;
    }
}
