/*
 * Covers the shop, ad and social rewards, costume purchase, the diary and puzzle, and the config
 * menu's reset and sign-out, on simulated devices. Lobby seeds a returning player whose attendance
 * is stamped now, so no popup interrupts, and returns the uid that Db uses to read that player's
 * record. Label reads one named active label of screen T and throws when either is missing, so a
 * wrong screen fails at once.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Bratara;
using UnityEngine;
using Xunit;

public class ShopJobsTests
{
	// A returning player in the lobby, attendance already claimed today.
	private static string Lobby (string _fields, int _episode = 1)
	{
		// _fields is spliced after a comma, so it must be non-empty pairs without braces or the
		// patch is not valid JSON.
		return Device.Lobby ("{\"LAST_EPISODE_INDEX\":" + _episode + ",\"ATTENDANCE_DT\":" + DateTimeOffset.UtcNow.ToUnixTimeMilliseconds () + "," + _fields + "}");
	}

	private static string Text (int _id)
	{
		return TextManager.Instance.GetText (_id);
	}

	private static string Label<T> (string _name) where T : Component
	{
		return Device.Find<T> ().GetComponentsInChildren<UILabel> (false).First (_l => _l.name == _name).text;
	}

	private static JsonNode Db (string _uid, string _path)
	{
		return Device.Db ("USERS/" + _uid + "/" + _path);
	}

	[Fact]
	public void TheShopSellsForRubyRefusesWhenShortAndGrantsNothingForAnUnpaidStoreItem ()
	{
		string uid = Lobby ("\"ITEM_LIST/5001\":10");
		Device.Do ("click UILobby OnBtnShop");
		// The first tab lists slot name 401 first, and a store-priced slot shows its cash label.
		Assert.Equal (Text (401), Label<UIShopSlot> ("m_LabelName"));
		Assert.Contains ("label m_LabelCash: $4.99", Device.Do ("screen"));

		// A key costs 15: refused, the ruby shop offered.
		Device.Do ("click UIShopSlot#1 OnBtn");
		Device.Do ("click UIPopup OnBtnConfirm");
		Assert.Equal (Text (600041), Label<UIPopup> ("m_LabelTitle"));
		Device.Do ("click UIPopup OnBtnCancel");

		Device.Do ("click UIShopSlot#0 OnBtn");
		// The first slot is affordable with 10 of item 5001: the success popup appears and the
		// count drops to 0.
		Device.Do ("click UIPopup OnBtnConfirm");
		Assert.True (Device.Until (() => Device.Find<UIPopup> () != null && Label<UIPopup> ("m_LabelTitle") == Text (600114)));
		Assert.Equal ("0", Label<UIAsset> ("m_LabelRuby"));
		Assert.Equal (0, (int) Db (uid, "ITEM_LIST/5001"));
		// The purchase arrives as a type 1 mail carrying three of item 3000 with an empty
		// transaction id, is logged under BuyPurchase and reports the first-purchase event.
		Assert.Contains ("\"REWARD\":[{\"ITEM_CODE\":3000,\"QTY\":3}],\"STDT\":0,\"TRANSACTION_ID\":\"\",\"TYPE\":1", Db (uid, "MAIL").ToJsonString ());
		Assert.Equal ("BuyPurchase", (string) Db (uid, "LOG/TAG"));
		Assert.Contains ("[analytics] First_Purchase", Device.Log);
		Device.Do ("click UIPopup OnBtnConfirm");

		// A package through its detail popup: the store answers unpaid.
		Device.Do ("click UIShopSlot#2 OnBtn");
		Assert.Equal ("$4.99", Label<UIShopDetailPopup> ("m_LabelOfPrice"));
		Device.Do ("click UIShopDetailPopup OnBtnBuy");
		Device.Do ("click UIPopup OnBtnConfirm");
		// The unpaid store answer must leave no network progress screen behind, and PURCHASE holds
		// exactly one entry afterwards.
		Assert.Contains ("[store] purchase of package_1 failed: not paid", Device.Log);
		Assert.Null (Device.Find<UINetworkProgress> ());
		Assert.Single (Db (uid, "PURCHASE").AsObject ());

		Device.Do ("click UIShop OnBtnRubyTab");
		Assert.Equal (Text (405), Label<UIShopSlot> ("m_LabelName"));
	}

	[Fact]
	public void AnAdGivesRubyUntilTheDailyCapAndTheSocialRowsPayOnReturnWhileTheReminderIsSet ()
	{
		long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds ();
		// Four ads already watched today and no 5001, so exactly one more ad pays.
		string uid = Lobby ("\"LIMITED_AD_VIEW\":4,\"ITEM_LIST/5001\":0,\"HALLWAY_DATA/INDEX\":21,\"HALLWAY_DATA/STDT\":" + now);
		Device.Do ("click UIAsset OnBtnBuyRuby");
		Device.Do ("click UIShop OnBtnShowAds");
		// That ad gives 5, and the counter label is formatted with 5 and 5; the next ad only shows
		// a toast.
		Assert.True (Device.Until (() => Label<UIShop> ("m_LabelOfViewAd") == string.Format (Text (600039), 5, 5)));
		Assert.Equal (5, (int) Db (uid, "ITEM_LIST/5001"));
		Device.Do ("click UIShop OnBtnShowAds");
		Assert.Contains ("label m_Label: " + Text (911016), Device.Do ("screen"));

		// Follow, then like: each page opens, the app goes to the background and comes back.
		Device.Do ("click UIShopSlot#2 OnBtn");
		// Going to the background after opening the follow page registers local push 1000 with two
		// texts.
		Device.Do ("focus off");
		Assert.Contains ("RegistLocalPush(1000, " + Text (600259) + ", " + Text (600260), Device.Log);
		Device.Do ("focus on");
		// Returning to the foreground pays 10, from 5 to 15; the like row then pays another 10 to
		// 25.
		Assert.True (Device.Until (() => Label<UIAsset> ("m_LabelRuby") == "15"));
		// The search starts at the latest registration, so the unregister found must come after
		// it.
		Assert.Contains ("UnregistLocalPush(1000)", Device.Log.Substring (Device.Log.LastIndexOf ("RegistLocalPush(1000, ")));
		Device.Do ("click UIShopSlot#2 OnBtn");
		Device.Do ("focus off");
		Device.Do ("focus on");
		Assert.True (Device.Until (() => Label<UIAsset> ("m_LabelRuby") == "25"));
		// Both social rows are gone once paid, leaving two slots, and each has a time stamp on the
		// server.
		Assert.Equal (2, Device.Find<UIShop> ().GetComponentsInChildren<UIShopSlot> (false).Length);
		Assert.NotEqual (0, (long) Db (uid, "TWITTER_FOLLOW"));
		Assert.NotEqual (0, (long) Db (uid, "FACEBOOK_LIKE"));
	}

	[Fact]
	public void AGoogleUserBuysAndWearsACostumeAndTheAchievementIsReported ()
	{
		Device.Title ();
		Device.Do ("click UITitle OnBtnThirdPartyLogin");
		Assert.True (Device.Until (() => Device.Find<UINotice> () != null));
		string user = "USERS/" + FirebaseManager.Instance.GetUUID () + "/";
		// The record is written straight to the server for the signed-in user, with costume 1003,
		// accessory 2001 and 30 of item 5001 owned.
		Device.Db (user + "LAST_EPISODE_INDEX", "1");
		Device.Db (user + "ATTENDANCE_DT", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds ().ToString ());
		Device.Db (user + "EQUIP_CLOTHES_CODE", "1003");
		Device.Db (user + "EQUIP_ACC_CODE", "2001");
		Device.Db (user + "ITEM_LIST", "{\"1003\":1,\"2001\":1,\"5001\":30}");

		// The same player on a new device.
		Device.Title ();
		Device.Do ("click UITitle OnBtnThirdPartyLogin");
		Assert.True (Device.Until (() => Device.Find<UINotice> () != null));
		Device.Do ("key escape");
		Device.Do ("click UITitle OnBtnStart");
		Assert.True (Device.Until (() => Device.Find<UILobby> () != null));
		// Both the lobby and its asset bar must be up before the wardrobe is used.
		Assert.True (Device.Until (() => Device.Find<UIAsset> () != null));

		Device.Do ("click UILobby OnBtnLeftScene");
		// Costume 1004 is not owned, so equipping it opens the costume popup instead of wearing
		// it.
		Device.Do ("click UIWardrobeSlot#1 OnBtnEquip");
		Assert.Equal (Text (1004), Label<UICostumePopup> ("m_LabelName"));
		Device.Do ("click UICostumePopup OnBtn");
		Assert.True (Device.Until (() => Device.Find<UILobbyCharacter> ().GetComponentsInChildren<UISprite> (false).Any (_s => _s.spriteName == "1004")));
		// Buying wears it, saves it as EQUIP_CLOTHES_CODE and reports the clothes achievement at
		// 100%.
		Assert.Equal (1004, (int) Device.Db (user + "EQUIP_CLOTHES_CODE"));
		Assert.Contains ("[playgames] achievement ach_BuyClothes 100%", Device.Log);

		Device.Do ("click UIWardrobeSlot#0 OnBtnEquip");
		Assert.True (Device.Until (() => Device.Find<UILobbyCharacter> ().GetComponentsInChildren<UISprite> (false).Any (_s => _s.spriteName == "1003")));

		// Worn again from its popup, the ruby spent: an owned costume needs none.
		Device.Do ("click UIWardrobeSlot#1 OnBtnBuy");
		Device.Do ("click UICostumePopup OnBtn");
		Assert.True (Device.Until (() => Device.Find<UILobbyCharacter> ().GetComponentsInChildren<UISprite> (false).Any (_s => _s.spriteName == "1004")));
	}
	[Fact]
	public void TheDiaryShowsLockedTilesSharesAnIllustrationAndReplaysItWithTheAds ()
	{
		// Endings 5 and 14 are seen, the player is at episode 3, and item 5001 is at 0 so any
		// reward shows as a new count.
		string uid = Lobby ("\"ENDING_LIST\":[5,14],\"ITEM_LIST/5001\":0", 3);
		Device.Do ("click UILobby OnBtnNextScene");
		Device.Do ("click UISpinOffMap OnBtnDiary");

		// The one secret ending is not shared: a tease, no reward, and the screen is free again.
		Device.Do ("click UIDiary OnToggleTab 103");
		Device.Do ("click UIDiary OnBtnEndinglIllu");
		Device.Do ("click UIDiaryIllustration OnBtnShare");
		Assert.True (Device.Until (() => Device.Find<UINetworkProgress> () == null));
		// Sharing the ending illustration records nothing under SHARED_ILLU/14.
		Assert.Null (Db (uid, "SHARED_ILLU/14"));
		Device.Do ("key escape");
		Device.Do ("click UIDiary OnToggleTab 101");
		Assert.Equal (Text (8101), Label<UIDiary> ("m_LabelOfIntroduce"));
		Device.Do ("click UIDiary OnBtnPrecautionlIllu");
		// The locked precaution illustration answers with a toast formatted with 1.
		Assert.Contains ("label m_Label: " + TextManager.Instance.GetTextFormat (600197, new int[] { 1 }), Device.Do ("screen"));

		Device.Do ("click UIDiary OnBtnPatrolIllu");
		Assert.Equal (TextManager.Instance.GetTextFormat (600220, 1), Label<UIDiaryIllustration> ("m_LabelTitle"));
		Device.Do ("click UIDiaryIllustration OnBtnShare");
		// Sharing the patrol illustration pays 10 and is recorded under SHARED_ILLU/5.
		Assert.True (Device.Until (() => Label<UIAsset> ("m_LabelRuby") == "10"));
		Assert.NotNull (Db (uid, "SHARED_ILLU/5"));

		// The replay shows the banner, and past episode 3 an interstitial at its end.
		Device.Do ("click UIDiaryIllustration OnBtnAgain");
		Assert.Contains ("[ads] banner YOUR_ADMOB_BANNER_UNIT_ID shown", Device.Log);
		// Each poll taps once, so the replay is read through until the interstitial appears in the
		// log, then the lobby must return.
		Assert.True (Device.Until (() =>
		{
			Device.Do ("tap");
			return Device.Log.Contains ("[ads] interstitial YOUR_ADMOB_INTERSTITIAL_UNIT_ID shown");
		}));
		Assert.True (Device.Until (() => Device.Find<UILobby> () != null));
	}

	[Fact]
	public void ThePuzzleExchangesSparesPaysItsPrizeByMailAndItsPictureIsShared ()
	{
		// Six of piece 9100 and one each of 9101 through 9109, so five pieces are spare.
		string uid = Lobby ("\"ITEM_LIST/5001\":0,\"ITEM_LIST/9100\":6," + string.Join (",", Enumerable.Range (9101, 9).Select (_code => "\"ITEM_LIST/" + _code + "\":1")));
		Device.Do ("click UILobby OnBtnNextScene");
		Device.Do ("click UISpinOffMap OnBtnDiary");
		Device.Do ("click UIDiary OnBtnPuzzle");
		Assert.Equal (string.Format (Text (800027), 5), Label<UIDiary> ("m_LabelOfRemainPiece"));
		Device.Do ("click UIDiaryPuzzle OnBtnExchange");
		// Exchanging the five spares gives 20 and leaves a single 9100.
		Assert.True (Device.Until (() => Label<UIAsset> ("m_LabelRuby") == "20"));
		Assert.Equal (1, (int) Db (uid, "ITEM_LIST/9100"));

		Device.Do ("click UIDiaryPuzzle OnBtnObtainReward");
		Assert.True (Device.Until (() => Device.Find<UIPopup> () != null && Label<UIPopup> ("m_LabelTitle") == Text (800037)));
		// The prize goes out as a type 2 mail holding item 9112.
		Assert.Contains ("{\"ITEM_CODE\":9112,\"QTY\":1}],\"STDT\":0,\"TYPE\":2", Db (uid, "MAIL").ToJsonString ());
		Device.Do ("click UIPopup OnBtnConfirm");

		Device.Do ("click UIDiaryPuzzle OnBtnShowIllu");
		Device.Do ("click UIDiaryIllustration OnBtnShare");
		// Sharing the puzzle picture pays 10 more, from 20 to 30, and stamps SHARED_PUZZLE.
		Assert.True (Device.Until (() => Label<UIAsset> ("m_LabelRuby") == "30"));
		Assert.NotEqual (0, (long) Db (uid, "SHARED_PUZZLE"));
	}

	[Fact]
	public void ResetInGameClearsTheStoryAndRestartsAtTheTitle ()
	{
		// Episode 6 with item 101 at 7 and a nickname, all of which the reset must undo.
		string uid = Lobby ("\"ITEM_LIST/101\":7,\"NICK\":\"Ann\"", 6);
		Device.Do ("click UIAsset OnBtnConfig");
		Device.Do ("click UIConfig OnBtnReset");
		Assert.Equal (Text (600255), Label<UIPopup> ("m_LabelTitle"));
		Device.Do ("click UIPopup OnBtnConfirm");
		Assert.True (Device.Until (() => Device.Find<UITitle> () != null && Device.Find<UILobby> () == null));
		// After the reset the device is back at the title with episode 1, item 101 at 0 and no
		// NICK.
		Assert.Equal (1, (int) Db (uid, "LAST_EPISODE_INDEX"));
		Assert.Equal (0, (int) Db (uid, "ITEM_LIST/101"));
		Assert.Null (Db (uid, "NICK"));
	}

	[Fact]
	public void SigningOutFromTheLobbyLeavesTheDeviceAtTheSignInButtons ()
	{
		Lobby ("\"ITEM_LIST/5001\":0");
		Device.Do ("click UIAsset OnBtnConfig");
		Device.Do ("click UIConfig OnBtnSignOut");
		Assert.Equal (Text (910008), Label<UIPopup> ("m_LabelTitle"));
		Device.Do ("click UIPopup OnBtnConfirm");
		Assert.True (Device.Until (() => Device.Button ("m_BtnGuestLogin"), 30f));
		// Signing out also removes the uid key from PlayerPrefs, so the next boot starts unsigned.
		Assert.False (PlayerPrefs.HasKey (FirebaseManager.kUUID_KEY));
	}

	[Fact]
	public void AnotherSignInWithTheSameUserKicksThisDeviceOut ()
	{
		string uid = Lobby ("\"ITEM_LIST/5001\":0");
		// A sign-in with this uid elsewhere must make this device show the popup and, once
		// confirmed, return to the sign-in buttons.
		Device.SignInElsewhere (uid);
		Assert.True (Device.Until (() => Device.Find<UIPopup> () != null && Label<UIPopup> ("m_LabelTitle") == Text (911012)));
		Device.Do ("click UIPopup OnBtnConfirm");
		Assert.True (Device.Until (() => Device.Button ("m_BtnGuestLogin"), 30f));
	}
}
