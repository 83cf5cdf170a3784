/*
 * Shows either an illustration texture loaded from a bundle or an item sprite on one layer. When
 * UpdateUI(string) gets a name different from the last one shown, the texture fades in from alpha
 * 0 over kFADE_IN_TIME, driven by Update. When the name repeats, the texture shows at full alpha
 * at once. Each of these ends, as does an EndEffect notification, by telling ScriptManager
 * EndAnimationEffect. Hide forgets the last name, so the next illustration fades in again.
 */
using UnityEngine;
using Bratara;
using System;

public sealed class UIAnimationEffect : H5Layer
{
    public enum kNOTIFY
    {
        EndEffect,
    }

    [SerializeField] float kFADE_IN_TIME = 1.0f;

    [SerializeField] UITexture m_Texture = null;
    [SerializeField] GameObject m_RootOfItem = null;
    [SerializeField] UISprite m_SpriteOfItem = null;

    /// <summary>
    /// Set only by UpdateUI(string) for a new name. Update does nothing while it is false.
    /// </summary>
    bool m_bFadeEffect = false;
    float m_fFadeTime = 0.0f;

    string m_sPrevTextureName = string.Empty;

	public UIAnimationEffect() { }

    public override void DisposeObject()
	{
    }

	public override void Initialization()
	{
		base.Initialization();
        TopCheckable = false;
        Hide();
    }

    public override void Hide()
    {
        m_Texture.mainTexture = null;
        m_sPrevTextureName = string.Empty;
        base.Hide();
    }

    public override void Notify(Enum _value)
    {
        kNOTIFY _eNotify = _value.Parse<kNOTIFY>();
        switch(_eNotify)
        {
            case kNOTIFY.EndEffect:
                {
                    m_Texture.alpha = 1.0f;
                    m_bFadeEffect = false;
                    SingletonGameObject<ScriptManager>.Instance.Notify(ScriptManager.kNOTIFY.EndAnimationEffect);
                }
                break;
        }
    }

    void Update()
    {
        if(!m_bFadeEffect) return;

        m_fFadeTime -= Time.deltaTime;
        // Alpha rises as the remaining time falls. With kFADE_IN_TIME 1.0 and 0.25 s elapsed,
        // m_fFadeTime is 0.75 and alpha is 0.25.
        float _alpha = 1.0f - (m_fFadeTime / kFADE_IN_TIME);
        m_Texture.alpha = _alpha;
        
        if(m_fFadeTime <= 0.0f)
        {
            // The flag is cleared before notifying, so the notification fires once per fade.
            m_bFadeEffect = false;
            SingletonGameObject<ScriptManager>.Instance.Notify(ScriptManager.kNOTIFY.EndAnimationEffect);
        }
    }

    public void UpdateUI(string _animationEffect)
    {
        string _sName = Constants.kBUNDLE_TEXTURE_ILLUSTRATION + _animationEffect;
        m_Texture.mainTexture = SingletonGameObject<ResourceManager>.Instance.LoadBundleResource<Texture>(kBUNDLE_NAME.Textures, _sName + ".png");
        if(!string.Equals(m_sPrevTextureName, _animationEffect))
        {
            m_Texture.alpha = 0.0f;
        
            m_bFadeEffect = true;
            m_fFadeTime = kFADE_IN_TIME;
            m_sPrevTextureName = _animationEffect;
        }
        else
        {
            m_bFadeEffect = false;
            m_Texture.alpha = 1.0f;
            SingletonGameObject<ScriptManager>.Instance.Notify(ScriptManager.kNOTIFY.EndAnimationEffect);
        }

        m_Texture.enabled = true;
        m_RootOfItem.SetActive(false);
        Show();
    }

    public void UpdateUI(int _itemCode)
    {
        // A fade that is already running keeps going, because m_bFadeEffect is not cleared here.
        m_Texture.enabled = false;
        m_RootOfItem.SetActive(true);
        m_SpriteOfItem.spriteName = "ITEM_" + _itemCode.ToString();
        Show();
    }
}
