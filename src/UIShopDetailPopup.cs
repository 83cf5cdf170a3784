/*
 * Shows a package's sprite from the Shop atlas and its store price. Buy calls the stored callback
 * with true, which the slot uses to pop this popup after a successful purchase. Escape pops the
 * popup without calling the callback.
 */
using System;
using UnityEngine;
using Bratara;

public sealed class UIShopDetailPopup : H5Layer
{
    [SerializeField] private UISprite m_SpriteOfPackacge = null;
    [SerializeField] private UILabel m_LabelOfPrice = null;

    private SHOP_DATA m_Data = null;
    private Action<bool> m_Callback = null;

    public override void DisposeObject()
    {
        m_Data = null;
        m_Callback = null;
    }

    public override void Initialization()
    {
        base.Initialization();

        EscapeEvent = true;
    }

    public override void OnEscapeEvent()
    {
        SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_02);
        SingletonGameObject<GameManager>.Instance.Pop<UIShopDetailPopup>();
    }

    public void UpdateUI(SHOP_DATA _data, Action<bool> _callback)
    {
        m_Data = _data;
        m_Callback = _callback;

        m_SpriteOfPackacge.atlas = SingletonGameObject<ResourceManager>.Instance.LoadUIAtlas(kBUNDLE_NAME.Atlas.ToString(), "Shop");
        m_SpriteOfPackacge.spriteName = m_Data.SPRITE_NAME;
        m_SpriteOfPackacge.MakePixelPerfect();

        // The price is looked up by ANDROID_ID on every platform.
        m_LabelOfPrice.text = SingletonGameObject<IAPManager>.Instance.GetProductPriceString(m_Data.ANDROID_ID);
    }

    public void OnBtnBuy()
    {
        m_Callback.Invoke(true);
    }
}
