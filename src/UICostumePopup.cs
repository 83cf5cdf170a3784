/*
 * Shows one costume's name, description, icon and button state, then acts on the button by
 * equipping a costume the player owns or buying one through the network manager. UpdateUI stores
 * the costume in m_Data and must run before OnBtn, which reads that field and checks ownership
 * with DataManager again when the button is pressed. The escape key and a finished button press
 * both close the popup through OnEscapeEvent.
 */
using UnityEngine;

public sealed class UICostumePopup : Bratara.H5Layer
{
    [SerializeField] private CharacterConstants m_CharacterConstants;

    [SerializeField] private UISprite m_SpriteIcon = null;
    [SerializeField] private UILabel m_LabelName = null;
    [SerializeField] private UILabel m_LabelDesc = null;
    [SerializeField] private UISprite m_SpritePayWay = null;
    [SerializeField] private UILabel m_LabelOfButton = null;

    /// <summary>
    /// Set by UpdateUI and read by OnBtn, which relies on an earlier UpdateUI having filled it.
    /// </summary>
    private Bratara.COSTUME_DATA m_Data = null;

    public override void DisposeObject()
    {
        m_Data = null;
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

        Hide();
    }

    public void UpdateUI(Bratara.COSTUME_DATA _data)
    {
        m_Data = _data;

        m_LabelName.text = Bratara.SingletonGameObject<TextManager>.Instance.GetText(m_Data.CODE);
        m_LabelDesc.text = m_CharacterConstants.GetItemDesc(m_Data.CODE);

        // An owned costume gets a text label, chosen by whether it is the one currently equipped,
        // and the pay-way sprite is hidden. An unowned costume shows the sprite and uses its PRICE
        // as the button label.
        if (Bratara.SingletonObject<DataManager>.Instance.HasItem(_data.CODE))
        {
            int textCode = Bratara.SingletonObject<DataManager>.Instance.EquipClothesCode == _data.CODE ? 600030 : 600029;
            m_LabelOfButton.text = Bratara.SingletonGameObject<TextManager>.Instance.GetText(textCode);

            m_SpritePayWay.enabled = false;
        }
        else
        {
            m_SpritePayWay.enabled = true;

            m_LabelOfButton.text = _data.PRICE.ToString();
        }

        // The sprite name is the costume code as text, so code 1203 looks up sprite "1203".
        // MakePixelPerfect sizes the sprite before the position from CharacterConstants is
        // applied.
        m_SpriteIcon.spriteName = _data.CODE.ToString();
        m_SpriteIcon.MakePixelPerfect();

        m_SpriteIcon.cachedTransform.localPosition = m_CharacterConstants.GetMyClothesPos(_data.CODE);

        Show();
    }

    public void OnBtn()
    {
        Bratara.SingletonGameObject<Bratara.SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_01);

        // Only a costume not owned yet needs the ruby for its PRICE; an owned one equips freely.
        if (!Bratara.SingletonObject<DataManager>.Instance.HasItem(m_Data.CODE) && !Bratara.SingletonObject<DataManager>.Instance.HasRuby(m_Data.PRICE))
            return;

        if (Bratara.SingletonObject<DataManager>.Instance.HasItem(m_Data.CODE))
        {
            // If this costume is already equipped, the request carries 0 instead of its code;
            // otherwise it carries the code.
            int charCode = Bratara.SingletonObject<DataManager>.Instance.EquipClothesCode == m_Data.CODE ? 0 : m_Data.CODE;

            Bratara.SingletonObject<NetworkManager>.Instance.ReqEquipClothes(charCode);
        }
        else
        {
            // The achievement, wardrobe refresh and analytics steps run only in the callback,
            // after the purchase request answers. Analytics is logged only while ScriptManager
            // reports a script playing.
            Bratara.SingletonObject<NetworkManager>.Instance.ReqBuyCostume(m_Data, () =>
            {
                Bratara.SingletonObject<Bratara.AchievementManager>.Instance.ReportProgress(kACHIEVEMENT.BuyClothes);
                Bratara.SingletonGameObject<Bratara.GameManager>.Instance.Notify<UIWardrobe>(UIWardrobe.kNOTIFY.UpdateSlot);
                if (Bratara.SingletonGameObject<ScriptManager>.Instance.IsPlay())
                {
                    Bratara.SingletonObject<Bratara.AnalyticsManager>.Instance.LogEventBuyClothes();
                }
            });
        }

        // The popup closes as soon as the request is sent, without waiting for a response.
        // OnEscapeEvent also plays the Touch_02 sound after the Touch_01 above.
        OnEscapeEvent();
    }
}
