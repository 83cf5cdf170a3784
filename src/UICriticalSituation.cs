/*
 * Pauses the script to check whether the player wears a required clothing item. UpdateUI stores
 * the SELECT_CRITICAL_DATA and picks one of three tip texts: one for the first critical index, one
 * for the second, and one for any other index. It then sets the character and face sprites and
 * shows the layer. OnBtnContinue compares the equipped clothes code with the stored ITEM_CODE and
 * reports GoodClothes on a match. On a mismatch it opens a confirm popup whose buttons either
 * close it or report BadClothes. The wardrobe button hands control to the lobby instead.
 */
using UnityEngine;
using Bratara;

public sealed class UICriticalSituation : H5Layer
{
    [SerializeField] UILabel m_LabelTip = null;

    [SerializeField] GameObject m_RootOfPopup = null;
    
    [SerializeField] UISprite m_SpriteOfChar = null;
    [SerializeField] UISprite m_SpriteOfFace = null;

    /// <summary>
    /// Read by OnBtnContinue, so UpdateUI must run before that button is used.
    /// </summary>
    SELECT_CRITICAL_DATA m_Data = null;

	public UICriticalSituation() { }

    public override void DisposeObject()
	{
        m_Data = null;
    }

	public override void Initialization()
	{
		base.Initialization();

        Hide();
    }

    public override void Show()
    {
        SingletonGameObject<GameManager>.Instance.Hide<UITalkBox>();
        // Every show starts with the confirm popup closed, even if it was left open before.
        m_RootOfPopup.SetActive(false);
        base.Show();
    }

    public void UpdateUI(SELECT_CRITICAL_DATA _data)
    {
        m_Data = _data;
        int _nCurrIndex = SingletonGameObject<ScriptManager>.Instance.GetCurrentIndex();
        if(_nCurrIndex == SingletonGameObject<ScriptManager>.Instance.GetCriticalIndex(1))
        {
            m_LabelTip.text = SingletonGameObject<TextManager>.Instance.GetTextFormat(600043, _data.ITEM_CODE);
        }
        else if(_nCurrIndex == SingletonGameObject<ScriptManager>.Instance.GetCriticalIndex(2))
        {
            m_LabelTip.text = SingletonGameObject<TextManager>.Instance.GetTextFormat(600204, _data.ITEM_CODE);
        }
        else
        {
            m_LabelTip.text = SingletonGameObject<TextManager>.Instance.GetTextFormat(600205, _data.ITEM_CODE);
        }

        m_SpriteOfChar.atlas = SingletonGameObject<ResourceManager>.Instance.LoadUIAtlas(kBUNDLE_NAME.Atlas.ToString(), "Cha_102");
        m_SpriteOfChar.spriteName = "1";
        m_SpriteOfChar.MakePixelPerfect();
        m_SpriteOfFace.spriteName = "Surprise";
        m_SpriteOfFace.MakePixelPerfect();

        Show();
    }

    public void OnBtnGoWardrobe()
    {
        SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_01);
        Hide();
        SingletonGameObject<GameManager>.Instance.Notify<UILobby>(UILobby.kNOTIFY.ShowCriticalWardrobe);
    }

    public void OnBtnContinue()
    {
        SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_01);
        // On a mismatch the layer stays open and only the confirm popup appears, so the player can
        // go back or continue anyway.
        if(SingletonObject<DataManager>.Instance.EquipClothesCode == m_Data.ITEM_CODE)
        {
            Hide();
            SingletonGameObject<ScriptManager>.Instance.Notify(ScriptManager.kNOTIFY.GoodClothes);
        }
        else
        {
            m_RootOfPopup.SetActive(true);
        }
    }

    public void OnBtnGoBack()
    {
        SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_01);
        m_RootOfPopup.SetActive(false);
    }

    public void OnBtnIgnoreAndContinue()
    {
        SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_01);
        
        Hide();
        SingletonGameObject<ScriptManager>.Instance.Notify(ScriptManager.kNOTIFY.BadClothes);
    }
}
