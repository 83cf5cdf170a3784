/*
 * Diary panel for a piece-collecting puzzle: each UIDiaryPuzzlePiece reads its own item count from
 * DataManager, and this class adds them up. UpdateUI switches between the piece grid and the
 * completed picture, refreshes the pieces, the reward button and the spare counter, and picks a
 * description from the event end time. Each button handler uses an enabled sprite as its gate,
 * sends a network request, and calls UpdateUI again on success so the view follows the new data.
 * The completed texture can be opened in UIDiaryIllustration for sharing.
 */
using System.Collections.Generic;
using Bratara;
using SimpleJSON;
using UnityEngine;

public sealed class UIDiaryPuzzle : H5Object
{
    [SerializeField] private GameObject m_RootOfPiece;
    [SerializeField] private List<UIDiaryPuzzlePiece> m_ListOfPiece;
    [SerializeField] private UILabel m_LabelOfRemainPiece;

    [SerializeField] private GameObject m_RootOfComplete;
    [SerializeField] private UITexture m_Texture;

    /// <summary>
    /// Only one sprite of each pair is enabled at a time, and the enabled one also serves as the
    /// gate in the button handlers.
    /// </summary>
    [SerializeField] private UISprite m_SpriteEnableObtain;
    [SerializeField] private UISprite m_SpriteDisableObtain;

    [SerializeField] private UISprite m_SpriteEnableExchange;
    [SerializeField] private UISprite m_SpriteDisableExchange;

    [SerializeField] private UILabel m_LabelOfDesc;

    #region Override Methods
    public override void DisposeObject()
    {

    }
    #endregion

    #region Public Methods
    public void UpdateUI()
    {
        // Holding every piece shows the completed picture instead of the grid.
        if (CheckRewardable() == true)
        {
            m_RootOfPiece.SetActive(false);
            m_RootOfComplete.SetActive(true);
        }
        else
        {
            m_RootOfPiece.SetActive(true);
            m_RootOfComplete.SetActive(false);
        }

        UpdatePiece();
        UpdateObtainButton();
        UpdateRemainPiece();

        long lCurrentTime = NetworkManager.Instance.GetCurrentUTCTime();
        // The description is chosen by the sign of the seconds difference between server UTC time
        // and the event end time EVENT_PUZZLE_EDDT.
        double dDiff = UtilManager.Instance.GetDifferentSec(lCurrentTime, DataManager.Instance.ServerData.EVENT_PUZZLE_EDDT);

        m_LabelOfDesc.text = TextManager.Instance.GetText((dDiff < 0) ? 800023 : 800039);
    }

    private void UpdatePiece()
    {
        int nCount = m_ListOfPiece.Count;
        for (int i = 0; i < nCount; ++i)
        {
            m_ListOfPiece[i].UpdateUI();
        }
    }

    private void UpdateObtainButton()
    {
        GAME_DATA m_GameData = DataManager.Instance.GetGameData();

        // The reward can be claimed once: REWARD_PUZZLE must still be 0 and every piece must be
        // held.
        if (m_GameData.REWARD_PUZZLE == 0 && CheckRewardable() == true)
        {
            m_SpriteEnableObtain.enabled = true;
            m_SpriteDisableObtain.enabled = false;
        }
        else
        {
            m_SpriteEnableObtain.enabled = false;
            m_SpriteDisableObtain.enabled = true;
        }
    }

    private void UpdateRemainPiece()
    {
        int nDuplicationCount = 0;

        int nCount = m_ListOfPiece.Count;
        for (int i = 0; i < nCount; ++i)
        {
            // Sums the spares beyond each first copy; for example, counts 3, 1 and 0 give 2 + 0 +
            // 0 = 2.
            nDuplicationCount += m_ListOfPiece[i].GetDuplicationCount();
        }

        string pText = TextManager.Instance.GetText(800027);
        m_LabelOfRemainPiece.text = string.Format(pText, nDuplicationCount);
        

        int nEndingCount = DataManager.Instance.GetIValue(Constants.kIVALUE_PUZZLE_NEED_QTY);
        // Exchange is enabled once the spares reach the configured needed quantity.
        if (nDuplicationCount >= nEndingCount)
        {
            m_SpriteEnableExchange.enabled = true;
            m_SpriteDisableExchange.enabled = false;
        }
        else
        {
            m_SpriteEnableExchange.enabled = false;
            m_SpriteDisableExchange.enabled = true;
        }
    }
    #endregion

    #region Button Events
    public void OnBtnShowIllu()
    {
        // Push has to run first so that GetObject finds the illustration layer to fill.
        GameManager.Instance.Push<UIDiaryIllustration>(Constants.kPREFAB_UI_DIARY_ILLUSTRATION);

        UIDiaryIllustration uiDiaryIllu = GameManager.Instance.GetObject<UIDiaryIllustration>();
        uiDiaryIllu.UpdatePuzzleIllu(m_Texture.mainTexture as Texture2D);
    }

    public void OnBtnObtainReward()
    {
        SoundManager.Instance.PlayEffect(kSOUND_EFFECT.Touch_01);

        if (m_SpriteEnableObtain.enabled == false)
            return;

        GAME_DATA m_GameData = DataManager.Instance.GetGameData();

        // Checked against the saved data as well as the sprite.
        if (m_GameData.REWARD_PUZZLE != 0)
            return;
        
        List<ITEM_DATA> pListReward = new List<ITEM_DATA>();
        
        TextAsset pJsonObj = (TextAsset)ResourceManager.Instance.LoadBundleResource<TextAsset>(kBUNDLE_NAME.Scripts, "Scripts/EVENT_REWARD.json");
        // Each array element is serialized again and parsed with JsonUtility; only rows whose
        // INDEX equals kEVENT_PUZZLE become reward items.
        JSONArray jsonArray = JSON.Parse(pJsonObj.text).AsArray;
        
        int nCount = jsonArray.Count;
        for (int i = 0; i < nCount; ++i)
        {
            string pJson = jsonArray[i].ToString();
            EVENT_REWARD_DATA rewardData = JsonUtility.FromJson<EVENT_REWARD_DATA>(pJson);

            if (rewardData.INDEX != Constants.kEVENT_PUZZLE)
                continue;

            ITEM_DATA itemData = new ITEM_DATA();
            itemData.ITEM_CODE = rewardData.ITEM_CODE;
            itemData.QTY = rewardData.QTY;

            pListReward.Add(itemData);
        }

        // On success a one-button popup is shown, and UpdateUI re-reads the data, which refreshes
        // the obtain button.
        NetworkManager.Instance.ReqObtainPuzzleReward(pListReward, ()=> 
        {
            UIPopup uiPopup = GameManager.Instance.GetObject<UIPopup>();
            uiPopup.UpdateUI(800037);
            uiPopup.UpdateConfirmBtn(true, null, 600001);
            uiPopup.UpdateCancelBtn(false, null, 0);
            uiPopup.Show();
            
            UpdateUI();
        });
    }

    public void OnBtnExchange()
    {
        SoundManager.Instance.PlayEffect(kSOUND_EFFECT.Touch_01);

        if (m_SpriteEnableExchange.enabled == false)
            return;

        // Collects exactly the needed quantity of spares in list order, capping the last piece
        // taken; for example, a need of 5 with spares 2, 0 and 4 sends 2 for the first piece and 3
        // for the third.
        int nTempCount = 0;
        int nMaxCount = DataManager.Instance.GetIValue(Constants.kIVALUE_PUZZLE_NEED_QTY);

        // Keys are piece indices, so each piece needs a distinct index; Add throws on a repeated
        // key.
        Dictionary<int, int> pHashtable = new Dictionary<int, int>();

        int nCount = m_ListOfPiece.Count;
        for (int i = 0; i < nCount; ++i)
        {
            UIDiaryPuzzlePiece piece = m_ListOfPiece[i];
            int nDuplicationCount = piece.GetDuplicationCount();

            if (nDuplicationCount <= 0)
                continue;

            if (nTempCount + nDuplicationCount > nMaxCount)
            {
                pHashtable.Add(piece.GetIndex(), nMaxCount - nTempCount);
                break;
            }
            else
            {
                pHashtable.Add(piece.GetIndex(), nDuplicationCount);
                nTempCount += nDuplicationCount;
            }
        }

        NetworkManager.Instance.ReqExchangePuzzlePiece(pHashtable, ()=> 
        {
            UpdateUI();
        });
    }
    #endregion

    #region Other Methods
    /// <summary>
    /// Returns true only when every piece is held; an empty list also returns true.
    /// </summary>
    private bool CheckRewardable()
    {
        int nCount = m_ListOfPiece.Count;
        for (int i = 0; i < nCount; ++i)
        {
            if (m_ListOfPiece[i].HasPiece() == false)
                return false;
        }

        return true;
    }
    #endregion
}
