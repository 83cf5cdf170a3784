/*
 * Shows a character's upper body with a message and two button labels, in one of two modes: item
 * use, which also shows a rewarded-ad button, or review. UpdateUI picks the character art.
 * UpdateItemState, UpdateObtainItem or UpdateReviewState set m_Type, which OnBtnConfirm reads to
 * choose between opening the shop's item tab and sending a review request. UpdateObtainItem also
 * stores the item code that a successful ad later requests as a reward.
 */
using UnityEngine;

public sealed class UIUpperBodyPopup : Bratara.H5Layer
{
    public enum kTYPE
    {
        UseItem,
        Review,
    }

    [SerializeField] private CharacterConstants m_CharacterConstants = null;
    [SerializeField] private Transform m_TransOfChar = null;
    [SerializeField] private UISprite m_SpriteOfBody = null;
    [SerializeField] private UISprite m_SpriteOfFace = null;
    [SerializeField] private GameObject m_RootOfAdButton = null;
    [SerializeField] private UILabel m_LabelOfMessage = null;
    [SerializeField] private UILabel m_LabelOfAds = null;
    [SerializeField] private UILabel m_LabelOfConfirm = null;
    [SerializeField] private UILabel m_LabelOfCancel = null;

    /// <summary>
    /// Set only by UpdateObtainItem and sent by OnBtnShowAds; it stays 0 until UpdateObtainItem
    /// runs.
    /// </summary>
    private int m_nObtainItemCode = 0;

    private kTYPE m_Type = default;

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

        Hide();
    }

    public void UpdateUI(int _textCode, int _charCode = 0)
    {
        m_LabelOfMessage.text = Bratara.SingletonGameObject<TextManager>.Instance.GetText(_textCode);

        // Only the last two digits decide which data is used. A result of 0 or above 5 picks
        // random upper-body data; otherwise the full code is looked up. For example, 103 gives 3
        // and calls GetUpperData(103), while 108 gives 8 and makes a random pick.
        int charCode = _charCode % 100;
        CharacterConstants.UPPER_BODY_DATA data = charCode == 0 || charCode > 5 ? m_CharacterConstants.GetRndUpperData() : m_CharacterConstants.GetUpperData(_charCode);

        m_TransOfChar.localPosition = data.POS;

        UIAtlas atlas = Bratara.SingletonGameObject<Bratara.ResourceManager>.Instance.LoadUIAtlas(kBUNDLE_NAME.Atlas.ToString(), "Cha_" + data.CODE);

        m_SpriteOfBody.atlas = atlas;
        m_SpriteOfBody.spriteName = data.BODY.ToString();
        m_SpriteOfBody.MakePixelPerfect();

        // A FACE of 0 hides the face sprite. Any other value is converted to a UICharacter.kFACE
        // name, used as the sprite name and placed at the character's face position.
        if (data.FACE != 0)
        {
            m_SpriteOfFace.atlas = atlas;
            m_SpriteOfFace.spriteName = Bratara.ExtensionManager.Parse<UICharacter.kFACE>(data.FACE).ToString();
            m_SpriteOfFace.enabled = true;
            m_SpriteOfFace.MakePixelPerfect();

            m_SpriteOfFace.cachedTransform.localPosition = m_CharacterConstants.GetFacePos(data.CODE);
        }
        else
        {
            m_SpriteOfFace.enabled = false;
        }
    }

    public void UpdateItemState()
    {
        m_Type = kTYPE.UseItem;

        m_RootOfAdButton.SetActive(true);

        m_LabelOfConfirm.text = Bratara.SingletonGameObject<TextManager>.Instance.GetText(600036);
        m_LabelOfCancel.text = Bratara.SingletonGameObject<TextManager>.Instance.GetText(600002);
    }

    public void UpdateReviewState()
    {
        m_Type = kTYPE.Review;

        m_RootOfAdButton.SetActive(false);

        m_LabelOfConfirm.text = Bratara.SingletonGameObject<TextManager>.Instance.GetText(600028);
        m_LabelOfCancel.text = Bratara.SingletonGameObject<TextManager>.Instance.GetText(600027);
    }

    public void UpdateObtainItem(int _itemCode)
    {
        // Switches to item mode first, so the ad button is visible before its label is set.
        UpdateItemState();

        m_nObtainItemCode = _itemCode;
        m_LabelOfAds.text = Bratara.SingletonGameObject<TextManager>.Instance.GetTextFormat(900029, new int[] { _itemCode });
    }

    public void OnBtnShowAds()
    {
        // A NotLoaded state only shows a toast. Every other state goes on to request the reward
        // for the stored item and log the ad event, with Hide passed as the reward request's
        // callback.
        Bratara.SingletonGameObject<Bratara.AdmobManager>.Instance.ShowReward(kAD.FreeHint, (Bratara.AdmobManager.kSTATE _state) =>
        {
            if (_state == Bratara.AdmobManager.kSTATE.NotLoaded)
            {
                Bratara.SingletonGameObject<Bratara.PoolManager>.Instance.Pop<Bratara.UIToast>().Show(600188);
                return;
            }

            Bratara.SingletonObject<NetworkManager>.Instance.ReqAdReward(m_nObtainItemCode, 1, Hide, false);
            Bratara.SingletonObject<Bratara.AnalyticsManager>.Instance.LogEvent(kTRACKING_NAME.Ad_Video_Obtain_Hint, Bratara.SingletonGameObject<ScriptManager>.Instance.GetCurrentEpisodeName(), Bratara.SingletonGameObject<ScriptManager>.Instance.GetCurrentSelectCode());
        });
    }

    public void OnBtnConfirm()
    {
        // Item mode plays a click sound and hides at once, then notifies UIAsset and UIShop.
        if (m_Type == kTYPE.UseItem)
        {
            Bratara.SingletonGameObject<Bratara.SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Touch_01);
            Hide();

            Bratara.SingletonGameObject<Bratara.GameManager>.Instance.Notify<UIAsset>(UIAsset.kNOTIFY.ApplyDepthForShop);
            Bratara.SingletonGameObject<Bratara.GameManager>.Instance.Notify<UIShop>(UIShop.kNOTIFY.ShowItemTab);
        }
        else if (m_Type == kTYPE.Review)
        {
            // Review mode plays no sound and changes nothing until the review request calls back.
            // The callback then marks the game data as reviewed, hides the popup and opens the
            // platform URL from the server data.
            Bratara.SingletonObject<NetworkManager>.Instance.ReqRegistReview(() =>
            {
                Bratara.SingletonObject<DataManager>.Instance.GetGameData().IS_REVIEW = true;

                Hide();

                Application.OpenURL(Bratara.SingletonObject<DataManager>.Instance.ServerData.PLATFORM_DATA.URL);
            });
        }
    }

}
