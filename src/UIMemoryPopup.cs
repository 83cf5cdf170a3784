/*
 * Opened through Notify in one of two modes. SelectMemory fills in a character message, a portrait
 * and two memory buttons, and pushes a gift list; RefreshGiftTalk only sets a message. The mode is
 * kept in m_Notify so that closing by escape sends UILobby the matching cancel or blackout
 * notification. Hide removes the gift list if present and always tells UILobby to update its
 * particle system. Choosing a memory closes through Hide alone, so no cancel is sent in that case.
 */
using UnityEngine;

public sealed class UIMemoryPopup : Bratara.H5Layer
{
    public enum kNOTIFY
    {
        SelectMemory,
        RefreshGiftTalk,
    }

    [SerializeField] private UISprite m_SpriteChar = null;
    [SerializeField] private UISprite m_SpriteOfBtnBG = null;
    [SerializeField] private UILabel m_LabelMessage = null;
    [SerializeField] private UIMemoryButton m_ButtonOfMemory1 = null;
    [SerializeField] private UIMemoryButton m_ButtonOfMemory2 = null;

    /// <summary>
    /// The last mode passed to Notify, read by OnEscapeEvent.
    /// </summary>
    private kNOTIFY m_Notify = default;

    public override void DisposeObject()
    {
    }

    public override void Initialization()
    {
        base.Initialization();

        EscapeEvent = true;

        Hide();
    }

    public override void OnEscapeEvent()
    {
        Bratara.SingletonGameObject<Bratara.SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_02);

        if (m_Notify == kNOTIFY.SelectMemory)
        {
            Bratara.SingletonGameObject<Bratara.GameManager>.Instance.Notify<UILobby>(UILobby.kNOTIFY.CancelMemory);
        }

        if (m_Notify == kNOTIFY.RefreshGiftTalk)
        {
            Bratara.SingletonGameObject<Bratara.GameManager>.Instance.Notify<UILobby>(UILobby.kNOTIFY.DisableBlackOut);
        }

        Hide();
    }

    public override void Hide()
    {
        // HasKey is checked first because only the SelectMemory path pushes the list.
        if (Bratara.SingletonGameObject<Bratara.GameManager>.Instance.HasKey<UIGiftList>())
        {
            Bratara.SingletonGameObject<Bratara.GameManager>.Instance.Pop<UIGiftList>();
        }

        base.Hide();

        Bratara.SingletonGameObject<Bratara.GameManager>.Instance.Notify<UILobby>(UILobby.kNOTIFY.UpdateParticleSystem);
    }

    public override void Notify(System.Enum _value)
    {
        m_Notify = Bratara.ExtensionManager.Parse<kNOTIFY>(_value);

        switch (m_Notify)
        {
            case kNOTIFY.SelectMemory:
                UpdateSelectMemory();
                break;
            case kNOTIFY.RefreshGiftTalk:
                int charCode = Bratara.SingletonGameObject<ScriptManager>.Instance.GetSpinOffCharCode();
                // The message code is the base plus the character code modulo 10, so character 103
                // gives 600191.
                int textCode = 600188 + (charCode % 10);
                m_LabelMessage.text = Bratara.SingletonGameObject<TextManager>.Instance.GetText(textCode);
                break;
        }

        Show();
    }

    private void UpdateSelectMemory()
    {
        int charCode = Bratara.SingletonGameObject<ScriptManager>.Instance.GetSpinOffCharCode();

        // Each listed character draws a random message from its own range of ten codes. Any other
        // code leaves the previous message on the label.
        switch (charCode)
        {
            case (int)kCHAR_CODE.CHAR_101:
                m_LabelMessage.text = Bratara.SingletonGameObject<TextManager>.Instance.GetRandomText(600137, 600146);
                break;
            case (int)kCHAR_CODE.CHAR_102:
                m_LabelMessage.text = Bratara.SingletonGameObject<TextManager>.Instance.GetRandomText(600147, 600156);
                break;
            case (int)kCHAR_CODE.CHAR_103:
                m_LabelMessage.text = Bratara.SingletonGameObject<TextManager>.Instance.GetRandomText(600157, 600166);
                break;
            case (int)kCHAR_CODE.CHAR_104:
                m_LabelMessage.text = Bratara.SingletonGameObject<TextManager>.Instance.GetRandomText(600167, 600176);
                break;
            case (int)kCHAR_CODE.CHAR_105:
                m_LabelMessage.text = Bratara.SingletonGameObject<TextManager>.Instance.GetRandomText(600177, 600186);
                break;
        }

        // The atlas name is "Cha_" plus the character code, and sprite "1" is taken from that
        // atlas.
        m_SpriteChar.atlas = Bratara.SingletonGameObject<Bratara.ResourceManager>.Instance.LoadUIAtlas(kBUNDLE_NAME.Atlas.ToString(), "Cha_" + charCode);
        m_SpriteChar.spriteName = "1";
        m_SpriteChar.MakePixelPerfect();

        bool enable = Bratara.SingletonObject<DataManager>.Instance.IsEnableMemory(charCode, 1);
        // The first button checks only this character's ending. The second receives 0, so it
        // requires every character's ending. Each also depends on IsEnableMemory for its slot.
        m_ButtonOfMemory1.UpdateUI(charCode, enable, () =>
        {
            Hide();

            Bratara.SingletonGameObject<Bratara.GameManager>.Instance.Notify<UILobby>(UILobby.kNOTIFY.SelectedMemory1);
        });

        enable = Bratara.SingletonObject<DataManager>.Instance.IsEnableMemory(charCode, 2);
        m_ButtonOfMemory2.UpdateUI(0, enable, () =>
        {
            Hide();

            Bratara.SingletonGameObject<Bratara.GameManager>.Instance.Notify<UILobby>(UILobby.kNOTIFY.SelectedMemory2);
        });

        // The gift list is parented under this popup's transform, and Hide removes it again.
        Bratara.SingletonGameObject<Bratara.GameManager>.Instance.Push<UIGiftList>(Constants.kPREFAB_UI_GIFT_LIST, CacheTransform);
        Bratara.SingletonGameObject<Bratara.GameManager>.Instance.Notify<UILobby>(UILobby.kNOTIFY.UpdateParticleSystem);
    }
}
