using System.Text;
using UnityEngine;
using Bratara;

public sealed class UIShopSlot : H5Object
{
    [SerializeField] private UISprite m_SpriteBG = null;
    [SerializeField] private UISprite m_SpriteIcon = null;
    [SerializeField] private UILabel m_LabelName = null;
    [SerializeField] private UILabel m_LabelDesc = null;

    [SerializeField] private GameObject m_RootOfRuby = null;
    [SerializeField] private GameObject m_RootOfCash = null;
    [SerializeField] private UILabel m_LabelRuby = null;
    [SerializeField] private UILabel m_LabelCash = null;

    private SHOP_DATA m_Data = null;

    public override void DisposeObject()
    {
        m_Data = null;
        SingletonGameObject<PoolManager>.Instance.Push<UIShopSlot>(CacheGameObject);
    }

    public void UpdateUI(SHOP_DATA _data)
    {
        m_Data = _data;
        m_SpriteIcon.spriteName = m_Data.SPRITE_NAME;

        int descIndex = m_Data.CODE * 100 + 1;
        m_LabelName.text = SingletonGameObject<TextManager>.Instance.GetText(m_Data.CODE);

        StringBuilder builder = new StringBuilder();
        builder.Append(SingletonGameObject<TextManager>.Instance.GetText(descIndex));

        if (m_Data.REMOVE_ADS == 1 && !SingletonObject<DataManager>.Instance.IsReviewiOS())
        {
            builder.Append("\n");
            builder.Append(SingletonGameObject<TextManager>.Instance.GetText(600257));
        }

        m_LabelDesc.text = builder.ToString();

        if (m_Data.PAY_WAY == 2)
        {
            m_RootOfCash.SetActive(false);
            m_RootOfRuby.SetActive(true);
            m_LabelRuby.text = m_Data.PRICE.ToString();
        }
        else if (m_Data.PAY_WAY == 3 || m_Data.PAY_WAY == 4)
        {
            m_RootOfCash.SetActive(false);
            m_RootOfRuby.SetActive(true);
            m_LabelRuby.text = m_Data.RUBY.ToString();
        }
        else
        {
            m_RootOfCash.SetActive(true);
            m_RootOfRuby.SetActive(false);
            m_LabelCash.text = SingletonGameObject<IAPManager>.Instance.GetProductPriceString(m_Data.ANDROID_ID);
        }

        m_SpriteBG.spriteName = _data.PACKAGE == 1 ? "SHOP_BOX_B" : "SHOP_BOX_A";
        this.Show();
    }

    public void OnBtn()
    {
        if (m_Data.PAY_WAY == 3)
        {
            SingletonGameObject<GameManager>.Instance.Notify<UIShop>(UIShop.kNOTIFY.TwitterFollow);
            SingletonObject<H5Twitter>.Instance.OpenURL();
        }
        else if (m_Data.PAY_WAY == 4)
        {
            SingletonGameObject<GameManager>.Instance.Notify<UIShop>(UIShop.kNOTIFY.FacebookLike);
            SingletonObject<H5Facebook>.Instance.OpenURL();
        }
        else if (m_Data.PACKAGE == 1)
        {
            SingletonGameObject<GameManager>.Instance.Push<UIShopDetailPopup>(Constants.kPREFAB_UI_SHOP_DETAIL_POPUP);
            UIShopDetailPopup popup = SingletonGameObject<GameManager>.Instance.GetObject<UIShopDetailPopup>();
            popup.UpdateUI(m_Data, this.ShowReConfirmPopup);
        }
        else
        {
            this.ShowReConfirmPopup(false);
        }
    }

    private void ShowReConfirmPopup(bool _package)
    {
        UIPopup popup = SingletonGameObject<GameManager>.Instance.GetObject<UIPopup>();
        popup.UpdateUI(SingletonGameObject<TextManager>.Instance.GetTextFormat(600042, m_LabelName.text));
        popup.UpdateConfirmBtn(true, () => { this.Purchase(_package); }, 600001);
        popup.UpdateCancelBtn(true, null, 600002);
        popup.Show();
    }

    private void Purchase(bool _package)
    {
        if (m_Data.PAY_WAY == 1)
        {
            string itemID = string.Empty;
#if UNITY_ANDROID
            itemID = m_Data.ANDROID_ID.ToString();
#else
            itemID = m_Data.IOS_ID.ToString();
#endif

            SingletonGameObject<GameManager>.Instance.Show<UINetworkProgress>();
            SingletonGameObject<IAPManager>.Instance.ReqPurchase((_error, _productID, _transactionId) =>
            {
                if (_error)
                {
                    SingletonGameObject<GameManager>.Instance.Hide<UINetworkProgress>();
                    return;
                }

                this.ReqPurchase(_package, _transactionId);
            }, itemID, Constants.kPAY_LOAD);
        }
        else
        {
            if (!SingletonObject<DataManager>.Instance.HasRuby((int)m_Data.PRICE, true))
                return;

            this.ReqPurchase(_package);
        }
    }

    private void ReqPurchase(bool _package, string _transactionId = "")
    {
        SingletonObject<NetworkManager>.Instance.ReqPurchase(() =>
        {
            if (SingletonObject<DataManager>.Instance.GetGameData().PURCHASE.Count == 0)
            {
                SingletonObject<AnalyticsManager>.Instance.LogEventFirstPurchase(m_Data.CODE);
            }
            else
            {
                SingletonObject<AnalyticsManager>.Instance.LogEventPurchase(m_Data.CODE);
            }

            SingletonObject<DataManager>.Instance.AddPurchase(m_Data.CODE);
            SingletonGameObject<SoundManager>.Instance.PlayEffect(kSOUND_EFFECT.Purchase);

            UIPopup _popup = null;
            if (SingletonGameObject<GameManager>.Instance.TryGetObject<UIPopup>(out _popup))
            {
                _popup.UpdateUI(600114);
                _popup.UpdateConfirmBtn(true, null, 600001);
                _popup.Show();
            }

            if (_package)
            {
                SingletonGameObject<GameManager>.Instance.Pop<UIShopDetailPopup>();
            }

            if (m_Data.REMOVE_ADS == 1 && !SingletonObject<DataManager>.Instance.IsReviewiOS())
                SingletonGameObject<AdmobManager>.Instance.HideBanner(kAD.Banner);

            SingletonGameObject<GameManager>.Instance.Hide<UINetworkProgress>();
            SingletonGameObject<GameManager>.Instance.Notify<UIWardrobe>(UIWardrobe.kNOTIFY.UpdateSlot);

            if (!SingletonObject<DataManager>.Instance.IsValidPurchase(m_Data))
                SingletonGameObject<GameManager>.Instance.Notify<UIShop>(UIShop.kNOTIFY.RefreshProduct);
        }, m_Data, _transactionId);
    }
}
