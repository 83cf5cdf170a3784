/*
 * Shows a full-screen illustration either for a character episode (UpdateUI) or for the completed
 * puzzle (UpdatePuzzleIllu), and m_bPuzzleIllu records which of the two the last call chose. Both
 * entry points size the texture and its background, toggle the title, button and shared-reward
 * widgets, and call Show. The stored character index and episode type are reused later by sharing
 * and replay. Update watches device orientation and rotates and scales the texture into landscape
 * or back. A successful tweet starts a one-time server reward request, and whether it is still
 * owed is read from the enabled state of the reward sprites.
 */
using System.Text;
using Bratara;
using UnityEngine;

public sealed class UIDiaryIllustration : H5Layer
{
    [SerializeField] private UITexture m_Texture;
    [SerializeField] private UILabel   m_LabelTitle;
    
    [SerializeField] private GameObject m_RootOfButtons;
    [SerializeField] private GameObject m_RootOfTexture;
    [SerializeField] private GameObject m_RootOfTitle;

    // Shared
    [SerializeField] private GameObject m_RootOfShared;
    [SerializeField] private UISprite   m_SpriteOfPuzzleSharedRuby;
    [SerializeField] private UILabel    m_LabelOfPuzzleSharedRuby;
    [SerializeField] private UISprite   m_SpriteOfSharedRuby;
    [SerializeField] private UILabel    m_LabelOfSharedDesc;
    [SerializeField] private UISprite   m_SpriteOfTextureBG;

    /// <summary>
    /// Local Y of the texture root, captured in Initialization; OnBtnZoomOut restores it after
    /// zoom-in has moved the root to the origin.
    /// </summary>
    private float m_fTextureRootY;
    private int m_nCharIndex;
    private bool m_bPuzzleIllu = false;
    /// <summary>
    /// Tracks whether the portrait layout is active, so Update only zooms when the orientation
    /// changes and not on every frame.
    /// </summary>
    private bool m_bPortrait = true;
    private ScriptManager.kEPISODE_TYPE m_EpisodeType;

    #region Override Methods

    public override void DisposeObject()
    {

    }

    public override void Initialization()
    {
        base.Initialization();

        EscapeEvent = true;

        m_fTextureRootY = m_RootOfTexture.transform.localPosition.y;
    }

    public override void OnEscapeEvent()
    {
        // Puzzle mode, or episode mode with the buttons showing (not zoomed), closes the layer; a
        // zoomed episode view un-zooms first instead.
        if (m_bPuzzleIllu == true || m_RootOfButtons.activeSelf == true)
        {
            SoundManager.Instance.PlayEffect(kSOUND_EFFECT.Touch_02);

            m_Texture.mainTexture = null;
            GameManager.Instance.Pop<UIDiaryIllustration>();
        }
        else
        {
            OnBtnZoomOut();
        }
    }

    private void Update()
    {
        // Other orientations, such as face up or upside down, change nothing, so the current
        // layout stays until portrait or a landscape side is reported.
        if (m_bPortrait != true && Input.deviceOrientation == DeviceOrientation.Portrait)
        {
            OnBtnZoomOut();
            m_bPortrait = true;
        }
        else if (m_bPortrait == true)
        {
            if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft || Input.deviceOrientation == DeviceOrientation.LandscapeRight)
            {
                // LandscapeLeft rotates the texture by -90 degrees and LandscapeRight by 90, so it
                // stays upright on the turned device.
                float fZ = (Input.deviceOrientation == DeviceOrientation.LandscapeLeft) ? -90f : 90f;
                OnBtnZoomIn(fZ);
                m_bPortrait = false;
            }
        }
    }
    #endregion

    public void UpdateUI(int _charIndex, ScriptManager.kEPISODE_TYPE _type)
    {
        // Resets the mode in case the layer last showed the puzzle picture; the index and type are
        // kept for sharing and for OnBtnAgain.
        m_bPuzzleIllu = false;

        m_nCharIndex = _charIndex;
        m_EpisodeType = _type;

        m_RootOfTitle .SetActive(true);
        m_RootOfButtons.SetActive(true);
        m_RootOfShared.SetActive(false);

        // Texture
        m_Texture.mainTexture = null;
        m_Texture.mainTexture = LoadIllustrator(_charIndex, _type);
        // Episode art is 720x434 with a background 22 units taller; the puzzle layout uses 513 and
        // 535.
        m_Texture.SetDimensions(720, 434);

        m_SpriteOfTextureBG.SetDimensions(720, 456);

        // 공유 보상
        if (m_nCharIndex != Constants.kCHAR_INDEX_JG || _type != ScriptManager.kEPISODE_TYPE.Ending) 
        { 
            // Reward widgets are skipped only for the JG character's Ending. Otherwise the ending
            // code is the index plus 100 (index 2 gives 102), which ScriptManager turns into the
            // shared-illustration index.
            int nEndingCode = m_nCharIndex + 100;
            int nIndex = ScriptManager.Instance.GetEndingIndex(nEndingCode, _type);
            // The ruby sprite shows only while this illustration has not been shared;
            // OnTweetResult later reads this enabled state as its reward gate.
            m_SpriteOfSharedRuby.enabled = !DataManager.Instance.HasSharedIllu(nIndex);

            int nReward = DataManager.Instance.GetIValue(Constants.kIVALUE_SHARED_ILLU_REWARD);
            m_LabelOfSharedDesc.text = TextManager.Instance.GetTextFormat(600266, nReward.ToString());
            m_LabelOfSharedDesc.enabled = m_SpriteOfSharedRuby.enabled;
        }
        else
        { 
            m_SpriteOfSharedRuby.enabled = false;
            m_LabelOfSharedDesc.enabled = false;
        }

        // Episode types without a case keep text code 0.
        int nTextCode = 0;
        switch(_type)
        {
        case ScriptManager.kEPISODE_TYPE.Patrol       : nTextCode = 600220; break;
        case ScriptManager.kEPISODE_TYPE.Precaution   : nTextCode = 600073; break;
        case ScriptManager.kEPISODE_TYPE.Ending       : nTextCode = 600221; break;
        }
        
        m_LabelTitle.text = TextManager.Instance.GetTextFormat(nTextCode, _charIndex);

        Show();
    }

    public void UpdatePuzzleIllu(Texture2D _texture)
    {
        m_bPuzzleIllu = true;

        m_Texture.mainTexture = null;
        m_Texture.mainTexture = _texture;
        m_Texture.SetDimensions(720, 513);

        m_SpriteOfTextureBG.SetDimensions(720, 535);

        m_RootOfTitle .SetActive(false);
        m_RootOfButtons.SetActive(false);
        m_RootOfShared.SetActive(true);

        // A SHARED_PUZZLE of 0 means the puzzle share reward is still open; OnPuzzleTweetResult
        // sets it to 1 after the server accepts a share.
        if (DataManager.Instance.GetGameData().SHARED_PUZZLE == 0L)
        {
            int nReward = DataManager.Instance.GetIValue(Constants.kIVALUE_SHARED_PUZZLE_REWARD);
            m_LabelOfPuzzleSharedRuby.text = TextManager.Instance.GetTextFormat(600266, nReward.ToString());

            m_LabelOfPuzzleSharedRuby.enabled   = true;
            m_SpriteOfPuzzleSharedRuby.enabled  = true;
        }
        else
        {
            m_LabelOfPuzzleSharedRuby.enabled   = false;
            m_SpriteOfPuzzleSharedRuby.enabled  = false;
        }

        Show();
    }

    public void OnBtnShare()
    {
        SoundManager.Instance.PlayEffect(kSOUND_EFFECT.Touch_01);
        ShareWithTwitter();
    }

    private void ShareWithFacebook()
    {

    }

    private void ShareWithTwitter()
    {
        // The progress layer stays up until one of the two tweet callbacks hides it.
        GameManager.Instance.Show<UINetworkProgress>();

        if (m_bPuzzleIllu == true)
            TwitterManager.Instance.Tweet(m_Texture.mainTexture as Texture2D, OnPuzzleTweetResult);
        else
            TwitterManager.Instance.Tweet(m_nCharIndex, m_EpisodeType, m_Texture.mainTexture as Texture2D, OnTweetResult);
    }

    public void OnBtnAgain()
    {
        SoundManager.Instance.PlayEffect(kSOUND_EFFECT.Touch_01);
        // When the buttons are showing, OnEscapeEvent clears the texture and pops this layer; the
        // stored index and type are still read below.
        OnEscapeEvent();

        GameManager.Instance.Pop<UIDiary>();

        // Replays with the same ending code that UpdateUI used; for example, index 4 gives
        // spin-off code 104.
        int nEndingCode = 100 + m_nCharIndex;
        ScriptManager.Instance.SetAgainView(true);
        ScriptManager.Instance.SetSpinOffCharCode(nEndingCode);
        ScriptManager.Instance.PrepareEpisode(m_EpisodeType);
        ScriptManager.Instance.StartEpisode();

        GameManager.Instance.Hide<UILobby>();
    }

    private void OnBtnZoomIn(float _z)
    {
        // Centres the root, rotates by _z and scales by 1.7 so the image fills the turned screen.
        m_RootOfTexture.transform.localPosition = Vector3.zero;
        m_Texture.cachedTransform.localRotation = Quaternion.Euler(0, 0, _z);
        m_Texture.cachedTransform.localScale = new Vector3(1.7f, 1.7f);
        
        // Puzzle mode never shows the title or buttons, so there is nothing to hide.
        if (m_bPuzzleIllu == true)
            return;

        m_RootOfButtons     .SetActive(false);
        m_RootOfTitle       .SetActive(false);
    }

    private void OnBtnZoomOut()
    {
        // Undoes OnBtnZoomIn: restores the cached Y, removes the rotation and returns to unit
        // scale.
        m_RootOfTexture.transform.localPosition = new Vector3(0, m_fTextureRootY);
        m_Texture.cachedTransform.localRotation = Quaternion.Euler(0, 0, 0);
        m_Texture.cachedTransform.localScale = Vector3.one;
        
        if (m_bPuzzleIllu == true)
            return;

        m_RootOfButtons     .SetActive(true);
        m_RootOfTitle       .SetActive(true);
    }

    private void OnTweetResult(bool _success)
    {
        GameManager.Instance.Hide<UINetworkProgress>();

        // The progress layer is hidden on failure too; only a successful tweet goes on to the
        // reward check.
        if (_success == false) 
            return;

        bool bHasSharedIllu = m_SpriteOfSharedRuby.enabled;
        if (bHasSharedIllu == false)
            return;

        int nEndingCode = m_nCharIndex + 100;
        int nIndex = ScriptManager.Instance.GetEndingIndex(nEndingCode, m_EpisodeType);

        // Also checks the saved data, not just the sprite, before asking the server.
        if (DataManager.Instance.HasSharedIllu(nIndex) == true)
            return;

        NetworkManager.Instance.ReqSharedIllu(nIndex, () => 
        { 
            // Hiding the reward widgets on the reply makes a second share of the same view stop at
            // the sprite check above.
            m_SpriteOfSharedRuby.enabled = false;
            m_LabelOfSharedDesc.enabled = false;
            
            DataManager.Instance.GetGameData().SHARED_ILLU.Add(nIndex, 0);

            GameManager.Instance.Notify<UIDiary>(UIDiary.kNOTIFY.RefreshAlarm);
            
        });
    }

    private void OnPuzzleTweetResult(bool _success)
    {
        GameManager.Instance.Hide<UINetworkProgress>();

        if (_success == false) 
            return;

        bool bHasSharedIllu = m_SpriteOfPuzzleSharedRuby.enabled;
        if (bHasSharedIllu == false)
            return;

        // Gated by both the sprite and the saved flag; setting SHARED_PUZZLE to 1 in the callback
        // makes later UpdatePuzzleIllu calls hide the reward.
        if (DataManager.Instance.GetGameData().SHARED_PUZZLE != 0L)
            return;

        NetworkManager.Instance.ReqSharedPuzzleIllu(() => 
        { 
            m_LabelOfPuzzleSharedRuby.enabled = false;
            m_SpriteOfPuzzleSharedRuby.enabled = false;

            DataManager.Instance.GetGameData().SHARED_PUZZLE = 1;
        });
    }

    /// <summary>
    /// Builds the bundle path from the prefix, the character and the episode type, with the enum
    /// appended by name; for example, 3 and Patrol give the prefix plus cha_3_Patrol.png.
    /// </summary>
    private Texture2D LoadIllustrator(int _charCode, ScriptManager.kEPISODE_TYPE _type)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append(Constants.kBUNDLE_TEXTURE_ILLUSTRATION);
        sb.Append("cha_"); 
        sb.Append(_charCode);
        sb.Append("_");
        sb.Append(_type);

        return ResourceManager.Instance.LoadBundleResource<Texture2D>(kBUNDLE_NAME.Textures, sb.ToString() + ".png");
    }
}
