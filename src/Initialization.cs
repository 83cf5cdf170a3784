/*
 * Drives the game's startup and restart sequence through the singleton managers. Awake configures
 * screen, sound and saved settings, then shows the logo screen. ReadyToStart sets up resource
 * loading, text, pooling and the title-flow screens, ending with UIValidClient.
 * LoadInGameResources later does one-time SDK setup, then builds the in-game screens once IAP
 * setup reports back. RestartGame tears the managers down and re-enters ReadyToStart; m_bFirstInit
 * is shared by all of these and gates the one-time steps.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Bratara;
using SimpleJSON;

public sealed class Initialization : H5Object
{	
	/// <summary>
	/// Supplies the UseBundle flag and bundle target directory that ReadyToStart hands to
	/// ResourceManager; it is set through the Unity inspector.
	/// </summary>
	[SerializeField]
	private AssetBundleConstants m_BundleConstants;

	/// <summary>
	/// True until the one-time block in LoadInGameResources finishes. While true, ReadyToStart runs
	/// the Firebase dependency check, and IsInit returns false.
	/// </summary>
	private bool m_bFirstInit = true;

    void Awake()
	{		
        // GameManager is initialized before anything else is pushed onto it.
        SingletonGameObject<GameManager>.Instance.Initialization();

		SingletonGameObject<GameManager>.Instance.SetDefaultScreenSize(720f, 1280f);

		SingletonGameObject<SoundManager>.Instance.SetAudioSourceForBGMTag(kTAG.AudioSourceForBGM.ToString());
        SingletonGameObject<SoundManager>.Instance.SetAudioSourceForEffectTag(kTAG.AudioSourceForEffect.ToString());
        SingletonGameObject<SoundManager>.Instance.SetBGMRootPath("Sound/BGM/");
        SingletonGameObject<SoundManager>.Instance.SetEffectRootPath("Sound/Effect/");

        // DataManager must be initialized before GetConfigData, because the saved vibrate and
        // volume values below come from that config.
        SingletonObject<DataManager>.Instance.Initialization();
        CONFIG_DATA configData = SingletonObject<DataManager>.Instance.GetConfigData();

        SingletonObject<UtilManager>.Instance.SetActiveVibrate(configData.VIBRATE);
        SingletonGameObject<SoundManager>.Instance.SetBGMVolume(configData.VOLUME_BGM);
        SingletonGameObject<SoundManager>.Instance.SetEffectVolume(configData.VOLUME_EFFECT);
		// The UI root tag is set before the first Push, which puts UILogo up.
		SingletonGameObject<GameManager>.Instance.SetUIRootTag(kTAG.UIRoot.ToString());	
		SingletonGameObject<GameManager>.Instance.Push<UILogo>(Constants.kPREFAB_UI_LOGO);
	}

    public override void DisposeObject()
	{
	}	

	public void ReadyToStart()
	{
		// Resource settings are applied before LoadTextFile and the pool and UI creation that
		// follow.
		SingletonGameObject<ResourceManager>.Instance.SetResourceLoadType(m_BundleConstants.UseBundle);
		SingletonGameObject<ResourceManager>.Instance.SetBundleTargetDirectory(m_BundleConstants.BundleTargetDirectory);
		SingletonGameObject<ResourceManager>.Instance.SetBundleAtlasDirectory("Atlas");

		SingletonGameObject<TextManager>.Instance.LoadTextFile("Scripts/English", "STRING");

		// The pool is initialized with the UI root tag before any Create call; one UIToast is
		// prebuilt.
		SingletonGameObject<PoolManager>.Instance.Initialization(kTAG.UIRoot.ToString());
        SingletonGameObject<PoolManager>.Instance.Create<UIToast>(Constants.kPREFAB_UI_TOAST, 1);

        SingletonGameObject<GameManager>.Instance.Push<UINetworkProgress>(Constants.kPREFAB_UI_NETWORK_PROGRESS);	
		SingletonGameObject<GameManager>.Instance.Push<UIPopup>(Constants.kPREFAB_UI_POPUP);
		SingletonGameObject<GameManager>.Instance.Push<UISubTitlePopup>(Constants.kPREFAB_UI_SUB_TITLE_POPUP);
        SingletonGameObject<GameManager>.Instance.Push<UITitle>(Constants.kPREFAB_UI_TITLE);

        // On the first run, UIValidClient is pushed only after the Firebase dependency check
        // answers.
        if (m_bFirstInit)
		{
			SingletonGameObject<FirebaseManager>.Instance.CheckAndFixDependenciesAsync(
				(_success) =>
				{
					// When the check fails, Firebase setup is skipped, but UIValidClient is still
					// queued, so startup continues either way.
					if (_success == true)
					{
						SingletonGameObject<FirebaseManager>.Instance.Initialization();
						SingletonGameObject<FirebaseManager>.Instance.InitEditorDatabaseUrl("https://game-database.example/");
					}

                    // The push is queued through EventManager rather than done directly inside the
                    // async callback.
                    SingletonGameObject<EventManager>.Instance.AddEvent(
                        () =>
                        {
                            SingletonGameObject<GameManager>.Instance.Push<UIValidClient>(Constants.kPREFAB_UI_VALID_CLIENT);
                        });
				});
		}
        else
        {
            // After a restart, m_bFirstInit is already false, so the Firebase check is not
            // repeated and the client screen is pushed at once.
            SingletonGameObject<GameManager>.Instance.Push<UIValidClient>(Constants.kPREFAB_UI_VALID_CLIENT);
        }
    }

    public void LoadInGameResources(Action _callback)
    {				
		// The progress screen stays visible until the IAP callback below hides it.
		SingletonGameObject<GameManager>.Instance.Show<UINetworkProgress>();

        if (m_bFirstInit)
        {
            // NOTE : 한번만 초기화.
            SingletonGameObject<AndroidManager>.Instance.Initialization();
            SingletonGameObject<AdmobManager>.Instance.Initialization("YOUR_ADMOB_APP_ID");
            SingletonGameObject<AdmobManager>.Instance.AddInterstitial(kAD.Interstitial, "YOUR_ADMOB_INTERSTITIAL_UNIT_ID");
            SingletonGameObject<AdmobManager>.Instance.AddBanner(kAD.Banner, "YOUR_ADMOB_BANNER_UNIT_ID", GoogleMobileAds.Api.AdSize.Banner, GoogleMobileAds.Api.AdPosition.Bottom);

            SingletonGameObject<AdmobManager>.Instance.AddReward(kAD.GetRuby, "YOUR_ADMOB_REWARD_UNIT_ID_1");
            SingletonGameObject<AdmobManager>.Instance.AddReward(kAD.QuestReduction, "YOUR_ADMOB_REWARD_UNIT_ID_2");
            SingletonGameObject<AdmobManager>.Instance.AddReward(kAD.QuestChange, "YOUR_ADMOB_REWARD_UNIT_ID_3");
            SingletonGameObject<AdmobManager>.Instance.AddReward(kAD.FreeHint, "YOUR_ADMOB_REWARD_UNIT_ID_4");
            SingletonGameObject<AdmobManager>.Instance.AddReward(kAD.FreeObject, "YOUR_ADMOB_REWARD_UNIT_ID_5");

            TwitterKit.Unity.Twitter.Init();
            SingletonObject<H5Twitter>.Instance.Initialization("https://social.example/game-page", "YOUR_TWITTER_ACCESS_TOKEN", "YOUR_TWITTER_ACCESS_TOKEN_SECRET", "YOUR_TWITTER_API_KEY", "YOUR_TWITTER_API_SECRET", Application.identifier);
            SingletonObject<H5Facebook>.Instance.Initialization("YOUR_FACEBOOK_PAGE_ID", "YOUR_FACEBOOK_APP_ID");

            // InitAchievement loads from a bundle, so ReadyToStart's resource settings must
            // already be in place.
            InitAchievement();

            // The saved push preference is applied to Firebase through the event queue.
            SingletonGameObject<EventManager>.Instance.AddEvent(
                () =>
                {
					CONFIG_DATA configData = SingletonObject<DataManager>.Instance.GetConfigData();							
					SingletonGameObject<FirebaseManager>.Instance.SetPushable(configData.PUSH);
                });

		    m_bFirstInit = false;
        }
        
        // The success flag is ignored, so the in-game UI is built even when IAP setup fails or
        // there are no products.
        InitIAP((_success) =>
        {            
            // Pools are prewarmed with fixed counts per slot type, for example three distractor
            // slots and nine shop slots.
            SingletonGameObject<PoolManager>.Instance.Create<UIDistractorSlot>(Constants.kPREFAB_UI_DISTRACTOR_SLOT, 3);
            SingletonGameObject<PoolManager>.Instance.Create<UIWardrobeSlot>(Constants.kPREFAB_UI_WARDROBE_SLOT, 5);			
			SingletonGameObject<PoolManager>.Instance.Create<UIShopSlot>(Constants.kPREFAB_UI_SHOP_SLOT, 9);
            SingletonGameObject<PoolManager>.Instance.Create<UIGift>(Constants.kPREFAB_UI_GIFT, 1);
            SingletonGameObject<PoolManager>.Instance.Create<UIAssetDirection>(Constants.kPREFAB_UI_ASSET_DIRECTION, 1);
            SingletonGameObject<PoolManager>.Instance.Create<UITalkLogSlot>(Constants.kPREFAB_UI_TALK_LOG_SLOT, 1);
            SingletonGameObject<PoolManager>.Instance.Create<UIItemSlot>(Constants.kPREFAB_UI_ITEM_SLOT, 1);
			SingletonGameObject<PoolManager>.Instance.Create<UIMailSlot>(Constants.kPREFAB_UI_MAIL_SLOT, 1);
			
            SingletonGameObject<GameManager>.Instance.Push<UITalkBox>(Constants.kPREFAB_UI_INGAME_TALK_BOX);
			SingletonGameObject<GameManager>.Instance.Push<UIBackground>(Constants.kPREFAB_UI_BACKGROUND);
			SingletonGameObject<GameManager>.Instance.Push<UICharacter>(Constants.kPREFAB_UI_CHARACTER);
			SingletonGameObject<GameManager>.Instance.Push<UILobby>(Constants.kPREFAB_UI_LOBBY);            
			SingletonGameObject<GameManager>.Instance.Push<UICriticalSituation>(Constants.kPREFAB_UI_CIRITICAL_SITUATION);            
			SingletonGameObject<GameManager>.Instance.Push<UIScreenEffect>(Constants.kPREFAB_UI_SCREEN_EFFECT);
            SingletonGameObject<GameManager>.Instance.Push<UIAnimationEffect>(Constants.kPREFAB_UI_ANI_EFFECT);
            SingletonGameObject<GameManager>.Instance.Push<UIAsset>(Constants.kPREFAB_UI_ASSET);
            SingletonGameObject<GameManager>.Instance.Push<UIDistractor>(Constants.kPREFAB_UI_INGAME_DISTRACTOR);
			SingletonGameObject<GameManager>.Instance.Push<UIShop>(Constants.kPREFAB_UI_SHOP);
			SingletonGameObject<GameManager>.Instance.Push<UICostumePopup>(Constants.kPREFAB_UI_COSTUME_POPUP);
			SingletonGameObject<GameManager>.Instance.Push<UIUpperBodyPopup>(Constants.kPREFAB_UI_UPPER_BODY_POPUP);
			SingletonGameObject<GameManager>.Instance.Push<UIMemoryPopup>(Constants.kPREFAB_UI_MEMORY_POPUP);

            SingletonGameObject<EventManager>.Instance.AddEvent(
                () =>
                {
                    // Value-change notifications are turned on here; RestartGame turns them off
                    // first.
                    SingletonObject<NetworkManager>.Instance.AddValueChangedNotify(true);
                    // Analytics is enabled, and keyed to the Firebase UUID, only when the server
                    // data has ANALYTICS equal to 1.
                    if (SingletonObject<DataManager>.Instance.ServerData.ANALYTICS == 1)
                    {
                        SingletonObject<AnalyticsManager>.Instance.SetActiveAnalytics(true);
                        SingletonObject<AnalyticsManager>.Instance.SetUserID(SingletonGameObject<FirebaseManager>.Instance.GetUUID());
                    }
                });

            SingletonGameObject<GameManager>.Instance.Hide<UINetworkProgress>();
            // The caller's callback runs last, after all screens are pushed and the progress
            // screen is hidden.
            _callback();
        });
    }    

    /// <summary>
    /// Builds the IAP product list from SHOP.json and passes it to IAPManager, which reports back
    /// through _callback. For example, with three entries where one has ACTIVE 0 and one has an
    /// empty ANDROID_ID, only one id is registered.
    /// </summary>
    private void InitIAP(Action<bool> _callback)
	{        
        List<string> productIdList = new List<string>();

        TextAsset textAsset = SingletonGameObject<ResourceManager>.Instance.LoadBundleResource<TextAsset>(kBUNDLE_NAME.Scripts, "Scripts/SHOP.json");        
        JSONArray jsonArray = JSON.Parse(textAsset.text).AsArray;

        int count = jsonArray.Count;
        for (int index = 0; index < count; ++index)
        {            
            // Each array element is turned back into a JSON string so that JsonUtility can map it
            // onto SHOP_DATA.
            string jsonString = jsonArray[index].AsObject.ToString();
            SHOP_DATA data = JsonUtility.FromJson<SHOP_DATA>(jsonString);

            if(data.ACTIVE == 0)
            {
                continue;
            }

            string productId = string.Empty;

            productId = data.ANDROID_ID;

            if (string.IsNullOrEmpty(productId))
            {
                continue;
            }

            productIdList.Add(productId);
        }

        if (productIdList.Count != 0)
		{
			SingletonGameObject<IAPManager>.Instance.InitProductIds(productIdList, _callback);
		}
		else
		{
            // With no usable ids, IAPManager is never called and the callback runs immediately
            // with false.
            _callback(false);
		}
	}

    /// <summary>
    /// Collects the CODE of every ACHIEVEMENT.json entry, with no filtering, and passes it with all
    /// kACHIEVEMENT enum names to AchievementManager.
    /// </summary>
    private void InitAchievement()
    {
        List<string> activeList = new List<string>();

        TextAsset textAsset = SingletonGameObject<ResourceManager>.Instance.LoadBundleResource<TextAsset>(kBUNDLE_NAME.Scripts, "Scripts/ACHIEVEMENT.json");
        JSONArray jsonArray = JSON.Parse(textAsset.text).AsArray;

        int count = jsonArray.Count;
        for (int index = 0; index < count; ++index)
        {
            string jsonString = jsonArray[index].AsObject.ToString();
            ACHIEVEMENT_DATA data = JsonUtility.FromJson<ACHIEVEMENT_DATA>(jsonString);

            activeList.Add(data.CODE);
        }

        var achievements = Enum.GetNames(typeof(kACHIEVEMENT));

        SingletonObject<AchievementManager>.Instance.Initialization(achievements, activeList);
    }

    /// <summary>
    /// Tears the session down and rebuilds it from ReadyToStart.
    /// </summary>
    public void RestartGame()
    {
        // NOTE : 네트워크의 데이터 응답으로 갱신하는 경우.
        SingletonObject<NetworkManager>.Instance.AddValueChangedNotify(false);

        // Banner, sound and scripts are cleared before the GameManager.Clear coroutine starts.
        SingletonGameObject<AdmobManager>.Instance.HideBanner(kAD.Banner);
        SingletonGameObject<SoundManager>.Instance.Clear();        
        SingletonGameObject<ScriptManager>.Instance.DisposeObject();     

        // Pool and bundle disposal and ReadyToStart run only in the completion callback, after
        // GameManager has finished clearing its screens.
        StartCoroutine(SingletonGameObject<GameManager>.Instance.Clear(()=> {
            SingletonGameObject<PoolManager>.Instance.Clear();
            SingletonGameObject<ResourceManager>.Instance.DisposeObject();
            SingletonGameObject<H5LocalBundleManager>.Instance.DisposeObject();
            SingletonGameObject<H5BundleManager>.Instance.DisposeObject();
            ReadyToStart();
        }));        
    }
	/// <summary>
	/// Returns true once LoadInGameResources has completed its one-time setup.
	/// </summary>
	public bool IsInit()
	{
		return !m_bFirstInit;
	}
}
