#if UNITY_ANDROID || UNITY_IOS || UNITY_EDITOR

using System;
using System.Collections;
using System.Collections.Generic;
using GoogleMobileAds.Api;

namespace Bratara
{
    public sealed class AdmobManager : SingletonGameObject<AdmobManager>
    {
        public enum kSTATE { NotLoaded, Loading = 1, Rewarded };
        public enum kTYPE { Banner, Reward };

        public delegate void OnLoadAds(bool _load);
        private OnLoadAds m_LoadAds;

        private Dictionary<Enum, BannerView> m_DicOfBanner = new Dictionary<Enum, BannerView>();
        private Dictionary<Enum, InterstitialAd> m_DicOfInterstitial = new Dictionary<Enum, InterstitialAd>();
        private Dictionary<Enum, string> m_DicOfRewardedAdId = new Dictionary<Enum, string>();

        private const float kAD_LOADING_MAX_TIME = 3.0f;
        Enum m_CurrentRewardedKey;
        private bool m_bNotRewardAdIgnore;

        Action<kSTATE> m_ActionOfRewarded;
        Action m_ActionOfEnd;

        private bool m_bLoadingRewardedAds = false;

        public override void DisposeObject()
        {
            m_LoadAds = null;
            m_DicOfBanner.Clear();
            m_DicOfInterstitial.Clear();
            m_DicOfRewardedAdId.Clear();
            m_ActionOfRewarded = null;
            m_ActionOfEnd = null;
        }

        /// <summary>
        /// AdMob 초기화
        /// </summary>
        public void Initialization(string _appId)
        {
            MobileAds.Initialize(_appId);
            GoogleMobileAds.Api.Mediation.UnityAds.UnityAds.SetGDPRConsentMetaData(true);
            m_bNotRewardAdIgnore = false;
        }

        /// <summary>
        /// 보상형 광고 생략
        /// 테스트를 위한 임시 조치
        /// </summary>
        /// <param name="_ignore"></param>
        public void SetNotRewardAdIgnore(bool _ignore)
        {
            m_bNotRewardAdIgnore = _ignore;
        }

        public void SetOnLoadAds(OnLoadAds _callback)
        {
            m_LoadAds = _callback;
        }

        public void AddBanner(Enum _unitName, string _adUnitId, AdSize _size, AdPosition _pos)
        {
            if (m_DicOfBanner.ContainsKey(_unitName))
            {
                return;
            }
            var bannerView = new BannerView(_adUnitId, _size, _pos);
            bannerView.LoadAd(CreateAdRequest());
            bannerView.Hide();
            m_DicOfBanner.Add(_unitName, bannerView);
        }

        public void AddBanner(Enum _unitName, string _adUnitId, int _width, int _height, int _x, int _y)
        {
            if (m_DicOfBanner.ContainsKey(_unitName))
            {
                return;
            }
            var size = new AdSize(_width, _height);
            var bannerView = new BannerView(_adUnitId, size, _x, _y);
            bannerView.LoadAd(CreateAdRequest());
            bannerView.Hide();
            m_DicOfBanner.Add(_unitName, bannerView);
        }

        public void ShowBanner(Enum _unitName, AdPosition _pos = AdPosition.Bottom)
        {
            if (m_bNotRewardAdIgnore)
            {
                return;
            }

            BannerView target;
            if (m_DicOfBanner.TryGetValue(_unitName, out target))
            {
                target.SetPosition(_pos);
                target.Show();
            }
            else
            {
            }
        }

        public void HideBanner(Enum _unitName)
        {
            if (m_bNotRewardAdIgnore)
            {
                return;
            }
            BannerView target;
            if (m_DicOfBanner.TryGetValue(_unitName, out target))
            {
                target.Hide();
            }
            else
            {
            }
        }

        public void AddInterstitial(Enum _unitName, string _adUnitId)
        {
            if (m_DicOfInterstitial.ContainsKey(_unitName))
            {
                return;
            }
            var interstitial = new InterstitialAd(_adUnitId);
            interstitial.LoadAd(CreateAdRequest());
            interstitial.OnAdClosed += (object sender, EventArgs e) =>
            {
                interstitial.LoadAd(CreateAdRequest());
                m_ActionOfEnd();
            };
            m_DicOfInterstitial.Add(_unitName, interstitial);
        }

        public void ShowInterstitial(Enum _unitName, Action _callback)
        {
            if (m_bNotRewardAdIgnore)
            {
                _callback();
                return;
            }
            InterstitialAd target;
            if (m_DicOfInterstitial.TryGetValue(_unitName, out target))
            {
                if (target.IsLoaded())
                {
                    m_ActionOfEnd = _callback;
                    target.Show();
                }
                else
                {
                    _callback();
                }
            }
            else
            {
                _callback();
            }
        }

        private void OnAdRewarded(object _sender, Reward _reward)
        {
            m_ActionOfRewarded(kSTATE.Rewarded);
            m_ActionOfRewarded = null;
            RewardBasedVideoAd.Instance.OnAdRewarded -= this.OnAdRewarded;
        }

        public void AddReward(Enum _unitName, string _adUnitId)
        {
            m_DicOfRewardedAdId.Add(_unitName, _adUnitId);
        }

        public void ShowReward(Enum _unitName, Action<kSTATE> _callback)
        {
            StartCoroutine(LoadAndShow(_unitName, _callback));
        }

        IEnumerator LoadAndShow(Enum _unitName, Action<kSTATE> _callback)
        {
            m_CurrentRewardedKey = _unitName;
            ExecuteLoadAdsCallback(true);

            yield return null;

            var instance = RewardBasedVideoAd.Instance;
            if (instance.IsLoaded() == false)
            {
                string adId = string.Empty;
                if (m_DicOfRewardedAdId.TryGetValue(m_CurrentRewardedKey, out adId))
                {
                    m_bLoadingRewardedAds = true;
                    instance.LoadAd(CreateAdRequest(), adId);
                    instance.OnAdLoaded += OnAdLoaded;
                    instance.OnAdFailedToLoad += OnAdFailedToLoad;
                    while (m_bLoadingRewardedAds)
                    {


                        yield return null;
                    }
                }
            }

            ExecuteLoadAdsCallback(false);
            if (instance.IsLoaded())
            {
                m_ActionOfRewarded = _callback;
                instance.OnAdRewarded -= this.OnAdRewarded;
                instance.OnAdRewarded += this.OnAdRewarded;
                instance.Show();
            }
            else
            {
                _callback(kSTATE.NotLoaded);
            }
        }

        void OnAdLoaded(object _sender, EventArgs _args)
        {
            RewardBasedVideoAd.Instance.OnAdLoaded -= OnAdLoaded;
            RewardBasedVideoAd.Instance.OnAdFailedToLoad -= OnAdFailedToLoad;
            m_bLoadingRewardedAds = false;
        }

        void OnAdFailedToLoad(object _sender, AdFailedToLoadEventArgs _args)
        {
            RewardBasedVideoAd.Instance.OnAdLoaded -= OnAdLoaded;
            RewardBasedVideoAd.Instance.OnAdFailedToLoad -= OnAdFailedToLoad;
            m_bLoadingRewardedAds = false;
        }

        private AdRequest CreateAdRequest()
        {
            AdRequest request = new AdRequest.Builder().Build();
            return request;
        }

        private void ExecuteLoadAdsCallback(bool _load)
        {
            if (m_LoadAds == null)
            {
                return;
            }
            m_LoadAds(_load);
        }
    }
}
#endif
