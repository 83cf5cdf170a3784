/*
 * Lets the player pick one of five characters for the mail popup. Each of the five buttons passes
 * its character code together with its background and face sprites to UpdateUI. UpdateUI moves the
 * highlight from the sprites held in m_SpriteOfSelectedBG and m_SpriteOfSelectedFace to the new
 * pair. Initialization must point those references at the CHAR_101 (YS) pair to match m_CharCode's
 * default, or the first change would restore the wrong sprites. OnBtnSelect maps the chosen code
 * to a Select notification for UIMailPopup and pops the layer. Escape sends NonSelect and pops
 * instead. In both cases the notification is sent before the pop.
 */
using UnityEngine;
using Bratara;

public sealed class UIMailSelect : H5Layer
{
    [SerializeField]
    private UISprite m_SpriteOfYS = null;
    [SerializeField]
    private UISprite m_SpriteOfSY = null;
    [SerializeField]
    private UISprite m_SpriteOfJK = null;
    [SerializeField]
    private UISprite m_SpriteOfYH = null;
    [SerializeField]
    private UISprite m_SpriteOfSM = null;
    [SerializeField]
    private UISprite m_SpriteOfYSFace = null;
    [SerializeField]
    private UISprite m_SpriteOfSYFace = null;
    [SerializeField]
    private UISprite m_SpriteOfJKFace = null;
    [SerializeField]
    private UISprite m_SpriteOfYHFace = null;
    [SerializeField]
    private UISprite m_SpriteOfSMFace = null;

    /// <summary>
    /// The tint given to the selected background. A background restored on deselection goes back to
    /// white.
    /// </summary>
    [SerializeField]
    private Color kCOLOR_ENABLE_BG;
    /// <summary>
    /// The tint given to a deselected face. The selected face is drawn white, which is the reverse
    /// of the background scheme.
    /// </summary>
    [SerializeField]
    private Color kCOLOR_DISABLE_FACE;

    /// <summary>
    /// These point at the sprites currently highlighted, so that UpdateUI can restore them before
    /// switching.
    /// </summary>
    private UISprite m_SpriteOfSelectedBG;
    private UISprite m_SpriteOfSelectedFace;

    /// <summary>
    /// Starts as CHAR_101 to match the YS sprites assigned in Initialization.
    /// </summary>
    private kCHAR_CODE m_CharCode = kCHAR_CODE.CHAR_101;

    public UIMailSelect() { }

    public override void DisposeObject()
    {
    }

    public override void Initialization()
    {
        base.Initialization();
        this.EscapeEvent = true;

        // The initial colors are not set here, so the prefab has to show YS already highlighted.
        this.m_SpriteOfSelectedBG = this.m_SpriteOfYS;
        this.m_SpriteOfSelectedFace = this.m_SpriteOfYSFace;
    }

    public override void OnEscapeEvent()
    {
        // Even a cancel gives the touch sound.
        SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_01);

        SingletonGameObject<GameManager>.Instance.Notify<UIMailPopup>(UIMailPopup.kNOTIFY.NonSelect);
        SingletonGameObject<GameManager>.Instance.Pop<UIMailSelect>();
    }

    private void UpdateUI(kCHAR_CODE _char, UISprite _spriteBG, UISprite _spriteFace)
    {
        // The sound is played before the early return, so tapping the character that is already
        // selected still gives feedback.
        SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_01);

        // Reselecting the current character changes nothing.
        if (m_CharCode == _char) return;

        m_CharCode = _char;

        // The old sprite is restored, the reference is swapped and then the new sprite is tinted.
        // For example, going from YS to SY turns the YS background white and the SY background
        // kCOLOR_ENABLE_BG, and turns the YS face kCOLOR_DISABLE_FACE and the SY face white.
        m_SpriteOfSelectedBG.color = Color.white;
        m_SpriteOfSelectedBG = _spriteBG;
        m_SpriteOfSelectedBG.color = kCOLOR_ENABLE_BG;

        m_SpriteOfSelectedFace.color = kCOLOR_DISABLE_FACE;
        m_SpriteOfSelectedFace = _spriteFace;
        m_SpriteOfSelectedFace.color = Color.white;
    }

    #region Button Event
    public void OnBtnYS()
    {
        UpdateUI(kCHAR_CODE.CHAR_101, m_SpriteOfYS, m_SpriteOfYSFace);
    }

    public void OnBtnSY()
    {
        UpdateUI(kCHAR_CODE.CHAR_102, m_SpriteOfSY, m_SpriteOfSYFace);
    }

    public void OnBtnJK()
    {
        UpdateUI(kCHAR_CODE.CHAR_103, m_SpriteOfJK, m_SpriteOfJKFace);
    }
    public void OnBtnYH()
    {
        UpdateUI(kCHAR_CODE.CHAR_104, m_SpriteOfYH, m_SpriteOfYHFace);
    }
    public void OnBtnSM()
    {
        UpdateUI(kCHAR_CODE.CHAR_105, m_SpriteOfSM, m_SpriteOfSMFace);
    }
    #endregion Button Event

    public void OnBtnSelect()
    {
        SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_01);

        // m_CharCode is only ever set to one of these five codes, by its default or by the
        // buttons, so one case always matches.
        switch (m_CharCode)
        {
            case kCHAR_CODE.CHAR_101:
                SingletonGameObject<GameManager>.Instance.Notify<UIMailPopup>(UIMailPopup.kNOTIFY.SelectYS);
                break;
            case kCHAR_CODE.CHAR_102:
                SingletonGameObject<GameManager>.Instance.Notify<UIMailPopup>(UIMailPopup.kNOTIFY.SelectSY);
                break;
            case kCHAR_CODE.CHAR_103:
                SingletonGameObject<GameManager>.Instance.Notify<UIMailPopup>(UIMailPopup.kNOTIFY.SelectJK);
                break;
            case kCHAR_CODE.CHAR_104:
                SingletonGameObject<GameManager>.Instance.Notify<UIMailPopup>(UIMailPopup.kNOTIFY.SelectYH);
                break;
            case kCHAR_CODE.CHAR_105:
                SingletonGameObject<GameManager>.Instance.Notify<UIMailPopup>(UIMailPopup.kNOTIFY.SelectSM);
                break;
        }

        SingletonGameObject<GameManager>.Instance.Pop<UIMailSelect>();
    }
}
