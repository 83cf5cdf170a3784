/*
 * Shows the daily attendance reward popup. Initialization works out the reward amount from the
 * stored attendance time, then draws a randomly chosen character with a body, an optional face and
 * a talk line, and then shows the layer. The amount is kept in m_nRewardQTY, which OnBtn later
 * sends, so UpdateUI has to run before any claim. Claiming by the button or by escape sends a
 * server request. Only its success callback stamps the attendance time, resets LIMITED_AD_VIEW and
 * pops the layer.
 */
using UnityEngine;
using Bratara;

public sealed class UIAttendancePopup : H5Layer
{
    [SerializeField]
    private CharacterConstants m_CharacterConstants = null;
    [SerializeField]
    private UILabel m_LabelOfTalk = null;
    [SerializeField]
    private UISprite m_SpriteOfRewardIcon = null;
    [SerializeField]
    private UILabel m_LabelOfRewardCount = null;
    [SerializeField]
    private Transform m_TransOfChar = null;
    [SerializeField]
    private UISprite m_SpriteOfCharBody = null;
    [SerializeField]
    private UISprite m_SpriteOfCharFace = null;

    /// <summary>
    /// Set by UpdateUI and sent by OnBtn. It stays 0 until Initialization has run.
    /// </summary>
    private int m_nRewardQTY;

    public UIAttendancePopup() { }

    public override void DisposeObject()
    {
        
    }

    public override void Initialization()
    {
        base.Initialization();

        this.EscapeEvent = true;
        this.UpdateUI();
        this.Show();
    }

    public override void OnEscapeEvent()
    {
        // Escape takes the same claim path as the button, so escape closes the popup only after
        // the server request succeeds.
        this.OnBtn();
    }

    private void UpdateUI()
    {
        // An ATTENDANCE_DT of 0 means no claim has been stamped yet, and OnBtn writes that stamp.
        // In that case the first-attendance index is used; otherwise the default one is.
        int indexReward = SingletonObject<DataManager>.Instance.GetGameData().ATTENDANCE_DT == 0 ? Constants.kIVALUE_FIRST_ATTENDANCE : Constants.kIVALUE_DEFAULT_ATTENDANCE;
        this.m_nRewardQTY = SingletonObject<DataManager>.Instance.GetIValue(indexReward);

        this.m_SpriteOfRewardIcon.spriteName = ("ITEM_" + 5001);
        this.m_SpriteOfRewardIcon.MakePixelPerfect();
        this.m_LabelOfRewardCount.text = this.m_nRewardQTY.ToString();

        // The random entry's CODE drives the atlas name, the face position and the talk text
        // below.
        CharacterConstants.UPPER_BODY_DATA upperData = this.m_CharacterConstants.GetRndUpperData();
        this.m_TransOfChar.localPosition = upperData.POS;

        // For example, a CODE of 103 loads the atlas named "Cha_103" from the Atlas bundle. The
        // face sprite shares this atlas.
        UIAtlas atlasItm = SingletonGameObject<ResourceManager>.Instance.LoadUIAtlas(kBUNDLE_NAME.Atlas.ToString(), "Cha_" + upperData.CODE);

        this.m_SpriteOfCharBody.atlas = atlasItm;
        this.m_SpriteOfCharBody.spriteName = upperData.BODY.ToString();
        this.m_SpriteOfCharBody.MakePixelPerfect();

        // 얼굴이 없는 경우가 있는데 none으로 지정해주기 때문에 이넘이 있을경우는 무조건 얼굴 존제
        if (upperData.FACE != 0)
        {
            this.m_SpriteOfCharFace.atlas = atlasItm;
            // The FACE number is parsed into the kFACE enum, and the enum's name is used as the
            // sprite name.
            this.m_SpriteOfCharFace.spriteName = upperData.FACE.Parse<UICharacter.kFACE>().ToString();
            this.m_SpriteOfCharFace.enabled = true;
            this.m_SpriteOfCharFace.MakePixelPerfect();
            this.m_SpriteOfCharFace.cachedTransform.localPosition = this.m_CharacterConstants.GetFacePos(upperData.CODE);
        }
        else
        {
            // The face sprite is disabled so that no face is drawn on a faceless body.
            this.m_SpriteOfCharFace.enabled = false;
        }

        // Only the last digit of CODE picks the line. For example, CODE 103 gives 600131 + 3 =
        // 600134.
        int index = 600131 + (upperData.CODE % 10);
        this.m_LabelOfTalk.text = SingletonGameObject<TextManager>.Instance.GetText(index);
    }

    public void OnBtn()
    {
        SingletonObject<NetworkManager>.Instance.ReqGetAttendanceReward(this.m_nRewardQTY, () =>
        {
            SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.GetItem);
            // Storing the current time makes the next UpdateUI choose the default reward rather
            // than the first-attendance one.
            SingletonObject<DataManager>.Instance.GetGameData().ATTENDANCE_DT = SingletonObject<NetworkManager>.Instance.GetCurrentUTCTime();
            SingletonObject<DataManager>.Instance.GetGameData().LIMITED_AD_VIEW = 0;
            SingletonGameObject<GameManager>.Instance.Pop<UIAttendancePopup>();
        });
    }
}
