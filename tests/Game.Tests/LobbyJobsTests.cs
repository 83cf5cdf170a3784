/*
 * Exercises lobby features, namely scene navigation, the tutorial, attendance, the hallway quest
 * and mail, on a device put straight into the lobby by Device.Lobby with a JSON patch of the user
 * record. Do<T> pairs a host command with a wait for screen T to appear or vanish and fails with
 * the command as its message. Item sums several item counts from the database. Stored times are
 * Unix milliseconds built by Now, offset to put them in the past.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Bratara;
using UnityEngine;
using Xunit;

public class LobbyJobsTests
{
	private static string Now (long _offsetMs = 0)
	{
		// Returned as text so it can be spliced into the JSON patches.
		return (DateTimeOffset.UtcNow.ToUnixTimeMilliseconds () + _offsetMs).ToString ();
	}

	private static string Text (int _id)
	{
		return TextManager.Instance.GetText (_id);
	}

	// The visible labels of the active screen T (of that name, or all), one text.
	private static string Label<T> (string _name = null) where T : Component
	{
		// With no name every active label is joined, which suits Contains checks; throws when T is
		// not on screen.
		return string.Join ("|", Device.Find<T> ().GetComponentsInChildren<UILabel> (false).Where (_l => _name == null || _l.name == _name).Select (_l => _l.text));
	}

	// A host command, then the screen T shown (or gone).
	private static void Do<T> (string _command, bool _shown = true) where T : Component
	{
		Device.Do (_command);
		Assert.True (Device.Until (() => (Device.Find<T> () != null) == _shown), _command);
	}

	private static int Item (string _uid, params int[] _codes)
	{
		// The int? cast turns a missing item into null and then 0, so summing 9100 through 9109
		// counts pieces that were never granted as none.
		return _codes.Sum (_code => (int?) Device.Db ("USERS/" + _uid + "/ITEM_LIST/" + _code) ?? 0);
	}

	[Fact]
	public void TheLobbyMovesToWardrobeAndMapAndTheAssetBarOpensShopAndConfig ()
	{
		// Item 5001 starts at 100 and the asset bar's ruby label must show it.
		Device.Lobby ("{\"LAST_EPISODE_INDEX\":1,\"ATTENDANCE_DT\":" + Now () + ",\"ITEM_LIST/5001\":100,\"ITEM_LIST/1000\":1}");
		Transform root = Device.Find<UILobby> ().GetComponentsInChildren<Transform> (true).First (_t => _t.name == "m_TransRoot");
		Assert.Equal ("100", Label<UIAsset> ("m_LabelRuby"));
		Assert.Equal ("1", Label<UILobby> ("m_LabelOfEpisodeNo"));

		Device.Do ("click UILobby OnBtnLeftScene");
		// The lobby root sits at x 0 in the middle, 377 for the wardrobe and -722 for the map;
		// each move is awaited until it settles exactly there.
		Assert.True (Device.Until (() => root.localPosition.x == 377f));
		Assert.Equal (Text (600070), Label<UILobby> ("m_LabelBtnRight"));
		Assert.False (Device.Button ("BtnLeft"));
		Device.Do ("click UIWardrobeSlot#0 OnBtnEquip");
		// Equipping the first wardrobe slot puts sprite 1000, the owned item from the patch, on
		// the lobby character.
		Assert.True (Device.Until (() => Device.Find<UILobbyCharacter> ().GetComponentsInChildren<UISprite> (false).Any (_s => _s.spriteName == "1000")));
		Assert.True (Device.Button ("m_RootOfShared"));
		Device.Do ("click UILobbyCharacter OnBtnShared");
		Assert.True (Device.Until (() => Device.Log.Contains ("tweeted \"" + Text (600267) + "\"")));
		Device.Do ("click UILobby OnBtnNextScene");
		// Two right moves are needed from the wardrobe: one back to the middle, one on to the map.
		Device.Do ("click UILobby OnBtnNextScene");
		Assert.True (Device.Until (() => root.localPosition.x == -722f));
		Assert.Equal (Text (600070), Label<UILobby> ("m_LabelBtnLeft"));
		Assert.False (Device.Button ("BtnRight"));
		Device.Do ("click UILobby OnBtnLeftScene");
		Assert.True (Device.Until (() => root.localPosition.x == 0f));

		// Swipes: to the Wardrobe and back, to the Map and back; a short one snaps back; a tap
		// leaves the buttons' move free.
		Device.Do ("drag m_TransRoot 200");
		Assert.True (Device.Until (() => root.localPosition.x == 377f));
		Device.Do ("drag m_TransRoot -200");
		Assert.True (Device.Until (() => root.localPosition.x == 0f));
		Device.Do ("drag m_TransRoot -200");
		Assert.True (Device.Until (() => root.localPosition.x == -722f));
		Device.Do ("drag m_TransRoot 200");
		Assert.True (Device.Until (() => root.localPosition.x == 0f));
		Device.Do ("drag m_TransRoot 100");
		// A 100 drag moves the root by exactly that much, falls short of a scene change and
		// springs back to 0.
		Assert.Equal (100f, root.localPosition.x);
		Assert.True (Device.Until (() => root.localPosition.x == 0f));
		// After a tap on the root, the scene buttons must still move it, checked by going to the
		// wardrobe and back.
		Device.Do ("tap m_TransRoot");
		Device.Do ("click UILobby OnBtnLeftScene");
		Assert.True (Device.Until (() => root.localPosition.x == 377f));
		Device.Do ("click UILobby OnBtnNextScene");
		Assert.True (Device.Until (() => root.localPosition.x == 0f));

		Do<UIShop> ("click UIAsset OnBtnBuyRuby");
		Assert.Contains (Text (405), Label<UIShop> ());
		// The ruby and ticket buttons open the same shop on different tabs, told apart by the slot
		// names they show.
		Do<UIShop> ("key escape", false);
		Do<UIShop> ("click UIAsset OnBtnBuyTicket");
		Assert.Contains (Text (402), Label<UIShop> ());
		Device.Do ("key escape");
		Do<UIConfig> ("click UIAsset OnBtnConfig");
	}

	[Fact]
	public void TheTutorialStepsThroughItsLinesThenSavesItsFlagAndChecksAttendance ()
	{
		// Without ATTENDANCE_DT the tutorial comes first; its third Next closes it.
		Device.Lobby ("{\"LAST_EPISODE_INDEX\":1}");
		Assert.Equal (Text (700001), Label<UITutorial> ("m_LabelOfText"));
		Device.Do ("click UITutorial OnBtnNext");
		Assert.Equal (Text (700002), Label<UITutorial> ("m_LabelOfText"));
		Device.Do ("click UITutorial OnBtnNext");
		Do<UITutorial> ("click UITutorial OnBtnNext", false);

		Assert.True (PreferenceManager.Instance.HasKey (kLOCAL_DATA.Tutorial));
		Assert.True (Device.Until (() => Device.Find<UIAttendancePopup> () != null));
		// Only after the tutorial flag is stored does the attendance popup appear, offering 10.
		Assert.Equal ("10", Label<UIAttendancePopup> ("m_LabelOfRewardCount"));
	}

	[Fact]
	public void AttendanceGivesTheDailyRubyOnceADay ()
	{
		// Attendance last taken 24 hours (86,400,000 ms) ago: no tutorial, and the popup offers 5.
		string uid = Device.Lobby ("{\"LAST_EPISODE_INDEX\":1,\"ATTENDANCE_DT\":" + Now (-86400000L) + ",\"ITEM_LIST/5001\":100}");
		Assert.Null (Device.Find<UITutorial> ());
		Assert.True (Device.Until (() => Device.Find<UIAttendancePopup> () != null));
		Assert.Equal ("5", Label<UIAttendancePopup> ("m_LabelOfRewardCount"));

		Do<UIAttendancePopup> ("click UIAttendancePopup OnBtn", false);
		// Claiming adds the 5 to the 100 in both the database and the asset label, and stamps
		// ATTENDANCE_DT within the last minute.
		Assert.Equal (105, Item (uid, 5001));
		Assert.Equal ("105", Label<UIAsset> ("m_LabelRuby"));
		Assert.True ((long) Device.Db ("USERS/" + uid + "/ATTENDANCE_DT") > long.Parse (Now (-60000)));

		// A second check on the same day, with one frame run to handle it, must not open the popup
		// again.
		Player.Invoke (() => GameManager.Instance.Notify<UILobby> (UILobby.kNOTIFY.AttendanceCheck));
		Player.Frame ();
		Assert.Null (Device.Find<UIAttendancePopup> ());
	}

	[Fact]
	public void AHallwayQuestRunsOnServerTimeIsSpedUpPaysItsRewardAndChanges ()
	{
		// Quest 22 started 30 seconds (30,000 ms) ago, with 9 of item 5001 to spend.
		string uid = Device.Lobby ("{\"LAST_EPISODE_INDEX\":1,\"ATTENDANCE_DT\":" + Now () + ",\"ITEM_LIST/5001\":9,\"HALLWAY_DATA/INDEX\":22,\"HALLWAY_DATA/STDT\":" + Now (-30000) + "}");
		string hallway = "USERS/" + uid + "/HALLWAY_DATA/";
		// The description starts with a [000000] colour tag and then the remaining time; an empty
		// prefix only asks for less than a minute.
		Func<string, bool> time = _prefix => Device.Until (() => Label<UIHallWay> ("m_LabelOfDesc").StartsWith ("[000000]00:00:" + _prefix));
		Do<UIHallWay> ("click UILobby OnBtnHallwayCheck");
		Assert.True (time (""));
		// The two characters after the 14-character tag-and-clock prefix are the remaining
		// seconds, which must lie between 1 and 29 once 30 have passed.
		Assert.InRange (int.Parse (Label<UIHallWay> ("m_LabelOfDesc").Substring (14, 2)), 1, 29);

		// An ad cuts 30 s: done, and the reward.
		Device.Do ("click UIHallWay OnBtn");
		Assert.True (Device.Until (() => Label<UIHallWay> ("m_LabelOfButton") == Text (600001)));
		// The ad counts once in AD_QTY; collecting then resets STDT to 0 and grants one item out
		// of 4000, 9101 and 8202.
		Assert.Equal (1, (int) Device.Db (hallway + "AD_QTY"));
		Do<UIHallwayReward> ("click UIHallWay OnBtnUseRuby");
		Assert.Equal (0, (long) Device.Db (hallway + "STDT"));
		Assert.Equal (1, Item (uid, 4000, 9101, 8202));
		Device.Do ("click UIHallwayReward OnBtn");

		int index = (int) Device.Db (hallway + "INDEX");
		Do<UIHallwayChange> ("click UIHallWay OnBtnChangeQuest");
		// Changing the quest with ruby picks another index and takes 3 of item 5001 (9 down to 6).
		Do<UIHallwayChange> ("click UIHallwayChange OnBtnChangeQuestWithRuby", false);
		Assert.NotEqual (index, (int) Device.Db (hallway + "INDEX"));
		Assert.Equal (6, Item (uid, 5001));

		Device.Do ("click UIHallWay OnBtn");
		// The new quest shows 00:00:5x; one ruby reduction brings it to 00:00:2x, counts 1 in
		// REDUCTION_QTY and costs 5 (6 down to 1).
		Assert.True (time ("5"));
		Assert.NotEqual (0, (long) Device.Db (hallway + "STDT"));
		Do<UIPopup> ("click UIHallWay OnBtnUseRuby");
		Device.Do ("click UIPopup OnBtnConfirm");
		Assert.True (time ("2"));
		Assert.Equal (1, (int) Device.Db (hallway + "REDUCTION_QTY"));
		Assert.Equal (1, Item (uid, 5001));

		// Short of ruby: the ruby shop is offered, nothing is spent.
		Do<UIPopup> ("click UIHallWay OnBtnUseRuby");
		Device.Do ("click UIPopup OnBtnConfirm");
		Assert.True (Device.Until (() => Device.Find<UIPopup> () != null && Label<UIPopup> ("m_LabelTitle") == Text (600041)));
		Assert.Equal (1, (int) Device.Db (hallway + "REDUCTION_QTY"));
	}

	[Fact]
	public void MailRewardsAreClaimedBoxesRolledAndRemovedMailLeavesTheList ()
	{
		// Four mails get ids 1000 to 1003 from their index; the last has an empty REWARD list.
		string[] rewards = { "{\"ITEM_CODE\":9112,\"QTY\":1},{\"ITEM_CODE\":5001,\"QTY\":5}", "{\"ITEM_CODE\":9110,\"QTY\":11}", "{\"ITEM_CODE\":9111,\"QTY\":1},{\"ITEM_CODE\":9110,\"QTY\":1}", "" };
		// Each of pieces 9100 through 9109 starts at 1, so the piece total begins at 10.
		string uid = Device.Lobby ("{\"LAST_EPISODE_INDEX\":1,\"ATTENDANCE_DT\":" + Now () + ",\"ITEM_LIST/5001\":10" + string.Concat (Enumerable.Range (9100, 10).Select (_code => ",\"ITEM_LIST/" + _code + "\":1"))
			+ string.Concat (rewards.Select ((_r, _i) => ",\"MAIL/100" + _i + "\":{\"MAIL_ID\":\"100" + _i + "\",\"TITLE\":\"T" + _i + "\",\"MESSAGE\":\"M\",\"REWARD\":[" + _r + "]}")) + "}");
		string mail = "USERS/" + uid + "/MAIL/";
		Assert.Contains (Device.Find<UILobby> ().GetComponentsInChildren<UISprite> (false), _s => _s.name == "m_SpriteOfMailNew" && _s.enabled);
		Do<UIMailSlot> ("click UILobby OnBtnMail");

		// The select box: the gift for the chosen character, and the ruby.
		Do<UIMailPopup> ("click UIMailSlot OnBtnShow");
		Assert.Equal ("[000000]T0[-]", Label<UIMailPopup> ("m_LabelOfTitle"));
		Assert.Equal (Text (911005), Label<UIMailPopup> ("m_LabelOfButton"));
		// Opening a mail stamps OPEN_DT on the server.
		Assert.NotNull (Device.Db (mail + "1000/OPEN_DT"));
		Do<UIMailSelect> ("click UIMailPopup OnBtnConfirm");
		Device.Do ("click UIMailSelect OnBtnJK");
		Device.Do ("click UIMailSelect OnBtnSelect");
		Assert.True (Device.Until (() => Label<UIMailPopup> ("m_LabelOfButton") == Text (911003)));
		// The selection grants item 8203 and adds the mail's 5 of item 5001 to the 10 already
		// owned.
		Assert.Equal (1, Item (uid, 8203));
		Assert.Equal (15, Item (uid, 5001));
		Do<UIMailPopup> ("key escape", false);

		// Random boxes: each roll shown in turn; eleven rolls of ten pieces give one piece twice.
		Do<UIMailPopup> ("click UIMailSlot#1 OnBtnShow");
		Do<UIHallwayReward> ("click UIMailPopup OnBtnConfirm");
		// Eleven roll results are shown one per screen; the ten clicks here and the eleventh below
		// close them all.
		for (int i = 0; i < 10; i++)
		{
			Device.Do ("click UIHallwayReward OnBtn");
		}
		Do<UIHallwayReward> ("click UIHallwayReward OnBtn", false);
		// The ten starting pieces plus eleven rolls make 21.
		Assert.Equal (21, Item (uid, Enumerable.Range (9100, 10).ToArray ()));
		Do<UIMailPopup> ("key escape", false);
		// A gift box with a puzzle box: both rolled and shown.
		Do<UIMailPopup> ("click UIMailSlot#2 OnBtnShow");
		Do<UIHallwayReward> ("click UIMailPopup OnBtnConfirm");
		// The 8203 from the select box plus one gift from this mail make 2 gifts, and its single
		// piece roll makes 22 pieces.
		Assert.Equal (2, Item (uid, 8001, 8201, 8202, 8203, 8204, 8205));
		Assert.Equal (22, Item (uid, Enumerable.Range (9100, 10).ToArray ()));
		Device.Do ("click UIHallwayReward OnBtn");
		Do<UIHallwayReward> ("click UIHallwayReward OnBtn", false);
		Do<UIMailPopup> ("key escape", false);

		// Nothing to claim: confirm deletes it. Deleted on the server: the slot goes away live.
		Do<UIMailPopup> ("click UIMailSlot#3 OnBtnShow");
		// A mail with nothing to claim is deleted by the same confirm and its popup closes.
		Do<UIMailPopup> ("click UIMailPopup OnBtnConfirm", false);
		Assert.Null (Device.Db (mail + "1003"));
		Assert.Equal (3, Device.Find<UIMail> ().GetComponentsInChildren<UIMailSlot> (false).Length);
		// Writing JSON null removes the mail on the server; the list and the local MAIL data must
		// both drop it without a reload.
		Device.Db (mail + "1001", "null");
		Assert.True (Device.Until (() => Device.Find<UIMail> ().GetComponentsInChildren<UIMailSlot> (false).Length == 2));
		Assert.DoesNotContain (DataManager.Instance.GetGameData ().MAIL, _m => _m.MAIL_ID == "1001");
	}
}
