/*
 * Shows the result after an ending. Initialization reads the spin-off code from ScriptManager,
 * reports the matching achievement, and lays out either the normal ending (code 0) or a character
 * ending with its illustration. It then checks every character across three episode types and
 * reports the collection achievement only when all of them are held. The buttons return to the
 * after-ending panel, share the illustration, restart the game, or ask the server for the true
 * ending and hand control back to ScriptManager. ShowInitPanel raises the restart panel, and
 * escape is ignored while that panel is up.
 */
using System;
using System.Text;
using Bratara;
using UnityEngine;

public sealed class UIFinishedEnding : H5Layer
{

    [SerializeField] private GameObject m_PanelOfIllu;
    [SerializeField] private GameObject m_PanelOfInit;
    [SerializeField] private UISprite   m_SpriteOfChar;
    [SerializeField] private UILabel    m_LabelOfDesc;
    [SerializeField] private UILabel    m_LabelOfTalk;
    [SerializeField] private UILabel    m_LabelOfTip;
    [SerializeField] private UITexture  m_TextureOfIllu;

    [SerializeField] private GameObject m_PanelOfAfterEnding;
    [SerializeField] private GameObject m_PanelOfTip;

    // True Ending
    [SerializeField] private GameObject m_RootOfTrueEndingBtn;

    private int m_nCharIndex;

    #region Override Methods
    public override void DisposeObject()
    {
        // Drops the illustration reference when the layer is disposed.
        m_TextureOfIllu.mainTexture = null;
    }

    public override void Initialization()
    {
        base.Initialization();

        EscapeEvent = true;
        
        // All optional panels start hidden; the ending layout chosen below turns on the ones it
        // needs.
        m_PanelOfAfterEnding .SetActive(false);
        m_PanelOfInit        .SetActive(false);
        m_PanelOfTip         .SetActive(false);

        m_RootOfTrueEndingBtn.SetActive(DataManager.Instance.CheckTrueEnding());

        int nSpinOffCharCode = ScriptManager.Instance.GetSpinOffCharCode();

        if (nSpinOffCharCode == 0)
        {
            AchievementManager.Instance.ReportProgress(kACHIEVEMENT.FinishedNormalEnding);
            UpdateNormalEnding();
        }
        else
        {
            switch(nSpinOffCharCode)
            {
            case 101 : AchievementManager.Instance.ReportProgress(kACHIEVEMENT.FinishedYSEnding); break;
            case 102 : AchievementManager.Instance.ReportProgress(kACHIEVEMENT.FinishedSWEnding); break;
            case 103 : AchievementManager.Instance.ReportProgress(kACHIEVEMENT.FinishedJGEnding); break;
            case 104 : AchievementManager.Instance.ReportProgress(kACHIEVEMENT.FinishedYHEnding); break;
            case 105 : AchievementManager.Instance.ReportProgress(kACHIEVEMENT.FinishedSMEnding); break;
            }

            UpdateSpecialEnding();
        }

        // Keeps the last digit, so 103 gives 3 and the normal ending gives 0; OnBtnShare tweets
        // with this value.
        m_nCharIndex = nSpinOffCharCode % 10;

        // 모두 플레이했는지 확인
        if (CheckFinishedAll(ScriptManager.kEPISODE_TYPE.Ending  ) == false) return;
        if (CheckFinishedAll(ScriptManager.kEPISODE_TYPE.Patrol  ) == false) return;
        if (CheckFinishedAll(ScriptManager.kEPISODE_TYPE.Precaution  ) == false) return;

        // Reached only when Ending, Patrol and Precaution endings are held for every character
        // code.
        AchievementManager.Instance.ReportProgress(kACHIEVEMENT.AllDiaryCollection);
    }

    public override void OnEscapeEvent()
    {
        // While the restart panel is up, escape does nothing and only that panel's buttons act.
        if (m_PanelOfInit.activeSelf == true)
            return;

        SoundManager.Instance.PlayEffect(kSOUND_EFFECT.Touch_02);
        OnBtnBack();
    }
    #endregion

    public void ShowInitPanel()
    {
        m_PanelOfInit.SetActive(true);
        m_PanelOfTip.SetActive(true);
    }

    private void UpdateNormalEnding()
    {
        m_PanelOfIllu.SetActive(false);

        m_PanelOfAfterEnding.SetActive(true);

        // The normal ending uses a fixed atlas and sprite 1, with no illustration panel.
        m_SpriteOfChar.atlas                    = ResourceManager.Instance.LoadUIAtlas(kBUNDLE_NAME.Atlas.ToString(), "Cha_112");
        m_SpriteOfChar.spriteName               = 1.ToString();
        m_SpriteOfChar.MakePixelPerfect();

        m_LabelOfTip.text                       = TextManager.Instance.GetText(600087);
        m_LabelOfTalk.text                      = TextManager.Instance.GetText(600086);
    }

    private void UpdateSpecialEnding()
    {
        m_PanelOfIllu.SetActive(true);

        m_PanelOfTip.SetActive(true);

        int nCharCode = ScriptManager.Instance.GetSpinOffCharCode();

        StringBuilder sb = new StringBuilder();
        sb.Append(Constants.kBUNDLE_TEXTURE_ILLUSTRATION);
        sb.Append("cha_"); 
        // The path follows UIDiaryIllustration's pattern for the Ending type (102 gives the prefix
        // plus cha_2_Ending.png), while the atlas name below uses the full code, Cha_102.
        sb.Append(nCharCode % 10);
        sb.Append("_Ending");

        m_TextureOfIllu.mainTexture             = ResourceManager.Instance.LoadBundleResource<Texture>(kBUNDLE_NAME.Textures, sb.ToString() + ".png");

        m_SpriteOfChar.atlas                    = ResourceManager.Instance.LoadUIAtlas(kBUNDLE_NAME.Atlas.ToString(), "Cha_" + nCharCode);
        // Integer Random.Range excludes its upper bound, so this picks sprite 1 or 2.
        m_SpriteOfChar.spriteName               = UnityEngine.Random.Range(1, 3).ToString();
        m_SpriteOfChar.MakePixelPerfect();

        // The description stays empty unless the character's memory is enabled.
        m_LabelOfDesc.text                      = (DataManager.Instance.IsEnableMemory(nCharCode) == true) ? TextManager.Instance.GetTextFormat(600061, (nCharCode % 10)) : string.Empty;
        m_LabelOfTip.text                       = TextManager.Instance.GetText(600063);
        m_LabelOfTalk.text                      = TextManager.Instance.GetText(600085);
    }

    public void OnBtnBack()
    {
        SoundManager.Instance.PlayEffect(kSOUND_EFFECT.Touch_01);

        m_PanelOfAfterEnding.SetActive(true);
        m_LabelOfTip.text = TextManager.Instance.GetText(600065);
    }

    public void OnBtnShare()
    {
        SoundManager.Instance.PlayEffect(kSOUND_EFFECT.Touch_01);
        TwitterManager.Instance.Tweet(m_nCharIndex, ScriptManager.kEPISODE_TYPE.Ending, m_TextureOfIllu.mainTexture as Texture2D, OnTweetResult);
    }

    public void OnBtnInit()
    {
        SoundManager.Instance.PlayEffect(kSOUND_EFFECT.Touch_01);
        Initialization init = UtilManager.Instance.FindObject<Initialization>(kTAG.Initialization.ToString());
        init.RestartGame();
    }

    public void OnBtnTrueEnding()
    {
        SoundManager.Instance.PlayEffect(kSOUND_EFFECT.Touch_01);

        // The pop runs before the notify, so the finished-episode flow continues with this layer
        // already closed.
        NetworkManager.Instance.ReqEnableTrueEnding(null, () => 
        {
            GameManager.Instance.Pop<UIFinishedEnding>();
            ScriptManager.Instance.Notify(ScriptManager.kNOTIFY.FinishedEpisode);
        });
    }

    /// <summary>
    /// Every value of kCHAR_CODE needs an ending for the given type; the first missing one returns
    /// false.
    /// </summary>
    private bool CheckFinishedAll(ScriptManager.kEPISODE_TYPE _type)
    {
        Array arr = Enum.GetValues(typeof(kCHAR_CODE));

        int nCount = arr.Length;
        for (int i = 0; i < nCount; ++i)
        {
            int nCharCode = (int)arr.GetValue(i);
            int nEndingIndex = ScriptManager.Instance.GetEndingIndex(nCharCode, _type);
            if (DataManager.Instance.HasAnEnding(nEndingIndex) == false)
                return false;
        }

        return true;
    }

    private void OnTweetResult(bool _success)
    {

    }
}
