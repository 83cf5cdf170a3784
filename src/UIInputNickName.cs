/*
 * Drives the nickname entry layer. Opening it hides the banner ad, and closing it re-shows the
 * banner unless ads are removed, then tells UITalkBox that input ended. OnBtnSubmit trims the text
 * and rejects empty input or any reserved character with a toast. Otherwise it sends the nickname
 * to the server and, on success, stores it locally and pops the layer.
 */
using GoogleMobileAds.Api;
using Bratara;

public sealed class UIInputNickName : H5Layer
{
    #region [ Base Method ]
    public override void DisposeObject()
    {
        if (SingletonObject<DataManager>.Instance.IsRemoveAd() == false)
            SingletonGameObject<AdmobManager>.Instance.ShowBanner(kAD.Banner, AdPosition.Bottom);

        SingletonGameObject<GameManager>.Instance.Notify<UITalkBox>(UITalkBox.kNOTIFY.EndInputNick);
    }

    public override void Initialization()
    {
        base.Initialization();
        EscapeEvent = true;
        SingletonGameObject<AdmobManager>.Instance.HideBanner(kAD.Banner);
    }
    #endregion
    #region [ Custom Method ]
    public void OnBtnSubmit(string _value)
    {
        _value = _value.Trim();

        if (string.IsNullOrEmpty(_value) == true)
        {
            SingletonGameObject<PoolManager>.Instance.Pop<UIToast>().Show(600250);
            return;
        }

        // Any occurrence rejects the name; for example, "a-b" fails because of "-".
        if (IsValied(_value, "[", "]", "{", "}", ",", "#", "-", ":", "/", "<", ">") == false)
        {
            SingletonGameObject<PoolManager>.Instance.Pop<UIToast>().Show(600247);
            return;
        }

        SingletonObject<NetworkManager>.Instance.ReqSendNick(_value,
        () =>
        {
            // The local nickname changes only in the server's success callback, so a failed
            // request keeps the old one.
            SingletonObject<DataManager>.Instance.GetGameData().NICK = _value;
            SingletonGameObject<GameManager>.Instance.Pop<UIInputNickName>();
        });
    }

    /// <summary>
    /// Returns false as soon as the text contains any listed string, and true only when none
    /// appear.
    /// </summary>
    private bool IsValied(string _text, params string[] _arr)
    {
        for(int i = 0, endInit = _arr.Length; i < endInit; ++i)
        {
            string strEscape = _arr[i];
            if (string.Equals(_text, strEscape) || _text.Contains(strEscape))
                return false;
        }

        return true;
    }
    #endregion
}
