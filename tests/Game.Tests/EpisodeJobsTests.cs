/*
 * Plays story episodes through the UI of a simulated device and checks both the screens and the
 * user's record in the database after each step. A test first calls SignIn or Returning, which
 * stores the player's uid in s_Uid; User and Item build their database paths from it, so they are
 * only meaningful after one of those ran. Read advances dialogue by tapping until a condition
 * holds, while Talk, Label, Choices, Toast and Markers read text off whichever screen is active at
 * that moment.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Bratara;
using UnityEngine;
using Xunit;

public class EpisodeJobsTests
{
	/// <summary>
	/// Shared by all tests of the class and overwritten at the start of each; a stale value would
	/// point User and Item at another test's player.
	/// </summary>
	private static string s_Uid;

	// A new device signed in as a guest, at the start button.
	private static void SignIn ()
	{
		Device.Do ("click UITitle OnBtnGuestLogin");
		Device.Do ("click UIGuestLoginPopup OnBtnGuestLogin");
		// Sign-in counts as finished only once the notice is up and the network progress screen
		// has gone; the escape key then closes the notice.
		Assert.True (Device.Until (() => Device.Find<UINotice> () != null && Device.Find<UINetworkProgress> () == null));
		Device.Do ("key escape");
		s_Uid = FirebaseManager.Instance.GetUUID ();
	}

	// A returning player (attendance already taken today) with the patch applied, in the lobby.
	private static void Returning (string _patch)
	{
		// The .sv timestamp placeholder makes the database stamp its own current time, so
		// attendance reads as already taken; _patch is spliced raw into the object, so it must be
		// comma-separated pairs without braces, and slash keys such as ITEM_LIST/5001 address
		// nested nodes.
		s_Uid = Device.Lobby ("{\"ATTENDANCE_DT\":{\".sv\":\"timestamp\"}," + _patch + "}");
	}

	// Taps on nothing, as a reader does, until the condition holds.
	private static bool Read (Func<bool> _until)
	{
		// The condition is tested before every tap, so no tap is made when it already holds; after
		// 3000 taps the loop gives up and the final check returns false, letting the caller's
		// assertion fail instead of hanging.
		for (int i = 0; i < 3000 && !_until (); i++)
		{
			Device.Do ("tap");
		}
		return _until ();
	}

	private static void ReadTo (string _line)
	{
		// The current talk text is passed as the failure message, so a failed run shows the line
		// where reading stopped.
		Assert.True (Read (() => Talk () == _line), Talk ());
	}

	// Reads to the end, takes the reward shown there and is back in the lobby.
	private static void TakeReward ()
	{
		Assert.True (Read (() => Shown<UIHallwayReward> ()));
		Device.Do ("click UIHallwayReward OnBtn");
		Assert.True (Read (() => Shown<UILobby> ()));
	}

	private static bool Shown<T> () where T : Component
	{
		return Device.Find<T> () != null;
	}

	private static string Label<T> (string _name) where T : Component
	{
		T screen = Device.Find<T> ();
		// Only active children are searched; the result is null when the screen is absent or has
		// no such label, which lets a test assert that a hidden label (for example the speaker
		// name) is not shown.
		UILabel label = screen == null ? null : screen.GetComponentsInChildren<UILabel> (false).FirstOrDefault (_l => _l.name == _name);
		return label == null ? null : label.text;
	}

	private static string Choices ()
	{
		// Each slot's last active label holds its choice text, joined with | in slot order; needs
		// a UIDistractor on screen.
		return string.Join ("|", Device.Find<UIDistractor> ().GetComponentsInChildren<UIDistractorSlot> (false).Select (_s => _s.GetComponentsInChildren<UILabel> (false).Last ().text));
	}

	private static string Talk ()
	{
		// Returns empty rather than null, so Length checks and comparisons work while no talk box
		// is shown.
		return Label<UITalkBox> ("m_LabelTalk") ?? string.Empty;
	}

	private static string Toast ()
	{
		// Takes the last dump line that begins with the two-space-indented "label m_Label: "
		// prefix and drops its 17 characters, leaving the newest toast text; Last throws when no
		// such line exists.
		return Device.Do ("screen").Split ('\n').Last (_l => _l.StartsWith ("  label m_Label: ")).Substring (17);
	}

	// The lobby's three critical markers: A cleared, B passed, C not reached.
	private static string Markers ()
	{
		// Each m_SpriteCritical sprite contributes the last character of its sprite name, so three
		// unreached markers read "C|C|C".
		return string.Join ("|", Device.Find<UILobby> ().GetComponentsInChildren<UISprite> (false).Where (_s => _s.name.StartsWith ("m_SpriteCritical")).Select (_s => _s.spriteName.Last ()));
	}

	private static string Text (int _id)
	{
		return TextManager.Instance.GetText (_id);
	}

	private static JsonNode User (string _path)
	{
		return Device.Db ("USERS/" + s_Uid + "/" + _path);
	}

	private static int Item (int _code)
	{
		JsonNode qty = User ("ITEM_LIST/" + _code);
		// An item missing from ITEM_LIST counts as 0.
		return qty == null ? 0 : (int) qty;
	}

	[Fact]
	public void ANewPlayerReadsThePrologueTapByTapIntoTheLobby ()
	{
		Device.Title ();
		SignIn ();
		Device.Do ("click UITitle OnBtnStart");
		// Waits until the first line has started to appear; the next tap then completes it without
		// a speaker name.
		Assert.True (Device.Until (() => Talk ().Length > 3));
		Device.Do ("tap");
		Assert.Equal ("Spring. You transfer to a new school.", Talk ());
		Assert.Null (Label<UITalkBox> ("m_LabelName"));
		Device.Do ("tap");
		Assert.Equal (Text (12), Label<UITalkBox> ("m_LabelName"));
		Assert.Equal ("A", Talk ());

		Assert.True (Read (() => Shown<UILobby> ()));
		Assert.Contains ("[device] audio one-shot Bell", Device.Log);
		Assert.Contains ("[device] audio play TITLE", Device.Log);
		Assert.Contains ("[device] audio one-shot Touch_01", Device.Log);
		// Finishing the prologue saves episode index 1, and all three markers are still unreached.
		Assert.Equal (1, (int) User ("LAST_EPISODE_INDEX"));
		Assert.Equal ("C|C|C", Markers ());
	}

	[Fact]
	public void AutoAdvancesByItselfAndFastShowsWholeLines ()
	{
		Returning ("\"LAST_EPISODE_INDEX\":2,\"ROUND_OF_EPISODE\":1");
		Device.Do ("click UILobby OnBtnEpisode");
		Assert.True (Device.Until (() => Talk ().Length > 0));
		// Three clicks on the same button end with IsAuto false, so the labels after the first two
		// clicks mark two different running modes.
		Device.Do ("click UITalkBox OnBtnAuto");
		Assert.Equal (Text (600219), Label<UITalkBox> ("m_LabelOfAuto"));
		Device.Do ("click UITalkBox OnBtnAuto");
		Assert.Equal (Text (600247), Label<UITalkBox> ("m_LabelOfAuto"));

		// Simulated time runs with no taps at all, so reaching the choice screen comes from the
		// running mode alone.
		Player.Run (13.5f);
		Assert.True (Device.Until (() => Shown<UIDistractor> ()));
		Assert.Equal ("This is my spot. Decide quickly: stay or go.", Talk ());
		Device.Do ("click UITalkBox OnBtnAuto");
		Assert.False (ScriptManager.Instance.IsAuto ());
	}

	[Fact]
	public void TheTalkLogListsTheLinesShownSoFar ()
	{
		Returning ("\"LAST_EPISODE_INDEX\":1");
		Device.Do ("click UILobby OnBtnEpisode");
		Assert.True (Read (() => Shown<UIDistractor> ()));
		Device.Do ("click UITalkBox OnShowTalkLog");
		Player.Run (0.1f);
		// The slots are reversed so the expected text reads in story order; the short run before
		// it gives the log time to open.
		Assert.Equal ("Morning. The new term begins.|Hey, you're the new student, right?|Want me to show you around?", string.Join ("|", Device.Find<UITalkLog> ().GetComponentsInChildren<UITalkLogSlot> (false).Select (_s => _s.GetComponentsInChildren<UILabel> (false).Last ().text).Reverse ()));
		Device.Do ("key escape");
		Assert.False (Shown<UITalkLog> ());
	}

	[Fact]
	public void AChoiceBranchesAndScoresThenTheNicknameFormRefusesEmptyAndForbiddenNames ()
	{
		Returning ("\"LAST_EPISODE_INDEX\":1");
		Device.Do ("click UILobby OnBtnEpisode");
		Assert.True (Read (() => Shown<UIDistractor> ()));
		Assert.Equal ("Sure, lead the way!|I can manage alone.", Choices ());
		// The second of the two choices, whose reply is read to before the nickname form.
		Device.Do ("click UIDistractorSlot#1 OnBtn");
		ReadTo ("Oh... okay then.");

		Assert.True (Read (() => Shown<UIInputNickName> ()));
		// An empty submission and one with a # are refused with different toasts and the form
		// stays; only the plain name closes it and is saved as NICK.
		Device.Do ("click UIInputNickName OnBtnSubmit");
		Assert.Equal (Text (600250), Toast ());
		Device.Do ("click UIInputNickName OnBtnSubmit Al#x");
		Assert.Equal (Text (600247), Toast ());
		Assert.True (Shown<UIInputNickName> ());
		Device.Do ("click UIInputNickName OnBtnSubmit Alex");
		Assert.True (Device.Until (() => !Shown<UIInputNickName> ()));
		Assert.Equal ("Alex", (string) User ("NICK"));
		Assert.True (Read (() => Label<UITalkBox> ("m_LabelName") == "Alex"));

		Assert.True (Read (() => Shown<UILobby> ()));
		// After the episode, item 101 holds 5 and the index has moved on to 2.
		Assert.Equal (5, Item (101));
		Assert.Equal (2, (int) User ("LAST_EPISODE_INDEX"));
	}

	[Fact]
	public void ARubyChoiceNeedsRubyAndSpendsItAndAnAdPaysForAnother ()
	{
		Returning ("\"LAST_EPISODE_INDEX\":5,\"ITEM_LIST/5001\":25");
		Device.Do ("click UILobby OnBtnEpisode");
		Assert.True (Read (() => Shown<UIDistractor> ()));
		// The choice screen offers no hint button here.
		Assert.False (Device.Button ("m_RootOfHint"));
		Device.Do ("click UIDistractorSlot OnBtn");
		// The first choice takes 20 of item 5001 (25 down to 5), and the test waits for both the
		// database and the asset label to show it.
		Assert.True (Device.Until (() => Item (5001) == 5 && Label<UIAsset> ("m_LabelRuby") == "5"));
		Assert.Equal (1000000, Item (7004));
		Assert.False (Device.Button ("m_RootOfBuyBtn"));
		Device.Do ("click UIDistractorSlot OnBtn");
		ReadTo ("Wow, thank you so much!");
		TakeReward ();
		Assert.Equal (20, Item (104));

		Device.Do ("click UILobby OnBtnEpisode");
		Assert.True (Read (() => Shown<UIDistractor> ()));
		// Only log text written after this point is searched, so an earlier success sound cannot
		// satisfy the check.
		int seen = Device.Log.Length;
		Device.Do ("click UIDistractorSlot#1 OnBtn");
		Player.Run (1f);
		// The second slot leaves the choice screen up and spends none of item 5001, which stays at
		// 5.
		Assert.True (Shown<UIDistractor> ());
		Assert.Contains ("[device] audio one-shot ChoiceSuccess", Device.Log.Substring (seen));
		Assert.Equal (5, Item (5001));
		Device.Do ("click UIDistractorSlot#2 OnBtn");
		ReadTo ("The door opens! We made it.");
		Assert.True (Read (() => Shown<UILobby> ()));
		Assert.Equal (15, Item (103));
	}

	[Fact]
	public void AHintComesFromAnAdWhenNoneIsOwnedAndMarksTheBestChoice ()
	{
		Returning ("\"LAST_EPISODE_INDEX\":1");
		Device.Do ("click UILobby OnBtnEpisode");
		Assert.True (Read (() => Shown<UIDistractor> ()));
		// With no hint owned, the hint button opens a popup offering an ad, and watching it grants
		// one of item 3000.
		Device.Do ("click UIDistractor OnBtnHint");
		Assert.Equal (Text (600075), Label<UIUpperBodyPopup> ("m_LabelOfMessage"));
		Device.Do ("click UIUpperBodyPopup OnBtnShowAds");
		Assert.True (Device.Until (() => !Shown<UIUpperBodyPopup> () && Item (3000) == 1));

		Device.Do ("click UIDistractor OnBtnHint");
		// The second press spends that hint, hides the hint button, and exactly one hint sprite is
		// drawn, enabled, on the first slot.
		Assert.True (Device.Until (() => Item (3000) == 0 && !Device.Button ("m_RootOfHint")));
		Assert.Single (Device.Do ("screen").Split ('\n'), _l => _l.Contains ("m_SpriteHint"));
		Assert.True (Device.Find<UIDistractorSlot> ().GetComponentsInChildren<UISprite> (false).First (_p => _p.name == "m_SpriteHint").enabled);
	}

	[Fact]
	public void ATimedChoiceRunsOutToTheWrongAnswerThenTheRewardAndTheNextEpisode ()
	{
		Returning ("\"LAST_EPISODE_INDEX\":2");
		Device.Do ("click UILobby OnBtnEpisode");
		Assert.True (Read (() => Shown<UIDistractor> ()));
		// Still on screen at 9.9 and gone after 0.2 more, so the choice expires between 9.9 and
		// 10.1 of simulated time.
		Player.Run (9.9f);
		Assert.True (Shown<UIDistractor> ());
		Player.Run (0.2f);
		Assert.False (Shown<UIDistractor> ());
		ReadTo ("You walk away. The wind feels cold.");

		Assert.True (Read (() => Shown<UIHallwayReward> ()));
		Assert.Contains ("sprite m_SpriteOfCommonItem: ITEM_8001", Device.Do ("screen"));
		TakeReward ();
		Assert.Equal (3, (int) User ("LAST_EPISODE_INDEX"));
		Assert.Equal (1, Item (8001));
		// The expired choice added nothing to item 102, while the reward screen's item 8001 was
		// granted once.
		Assert.Equal (0, Item (102));
	}

	[Fact]
	public void GivingUpAsksThenReturnsToTheLobbyWithoutSaving ()
	{
		Returning ("\"LAST_EPISODE_INDEX\":1");
		Device.Do ("click UILobby OnBtnEpisode");
		Assert.True (Read (() => Talk ().Length > 0));
		Device.Do ("key escape");
		// Escape during an episode asks first; cancelling resumes reading where it was.
		Assert.Equal (Text (600037), Label<UIPopup> ("m_LabelTitle"));
		Device.Do ("click UIPopup OnBtnCancel");
		ReadTo ("Hey, you're the new student, right?");
		Device.Do ("key escape");
		Device.Do ("click UIPopup OnBtnConfirm");
		Assert.True (Device.Until (() => Shown<UILobby> ()));
		// Leaving this way keeps the saved episode index at 1.
		Assert.Equal (1, (int) User ("LAST_EPISODE_INDEX"));
	}

	[Fact]
	public void TheOutfitCheckFailsWhenIgnoredAndClearsWithTheOutfitFromTheWardrobe ()
	{
		Returning ("\"LAST_EPISODE_INDEX\":3,\"ITEM_LIST/1004\":1");
		Device.Do ("click UILobby OnBtnEpisode");
		Assert.True (Read (() => Shown<UICriticalSituation> ()));
		// The tip names the outfit the check wants, formatted from 1004.
		Assert.Equal (string.Format (Text (600043), 1004), Label<UICriticalSituation> ("m_LabelTip"));
		Device.Do ("click UICriticalSituation OnBtnContinue");
		Assert.True (Device.Button ("m_RootOfPopup"));
		// Ignoring the check leads to its failing line; the episode is then abandoned so it can be
		// replayed below.
		Device.Do ("click UICriticalSituation OnBtnIgnoreAndContinue");
		ReadTo ("That's not it... Never mind.");
		Device.Do ("key escape");
		Device.Do ("click UIPopup OnBtnConfirm");
		Assert.True (Device.Until (() => Shown<UILobby> ()));

		Device.Do ("click UILobby OnBtnEpisode");
		Assert.True (Read (() => Shown<UICriticalSituation> ()));
		Device.Do ("click UICriticalSituation OnBtnContinue");
		// Going back closes the popup without skipping the check, and the wardrobe route shows a
		// button that returns to it.
		Device.Do ("click UICriticalSituation OnBtnGoBack");
		Assert.False (Device.Button ("m_RootOfPopup"));
		Device.Do ("click UICriticalSituation OnBtnGoWardrobe");
		Assert.True (Device.Button ("m_RootOfGoBackCriticalBtn"));
		Device.Do ("click UIWardrobeSlot#1 OnBtnEquip");
		Assert.True (Device.Until (() => (int) User ("EQUIP_CLOTHES_CODE") == 1004));
		Device.Do ("click UILobby OnBtnGoBackCritical");
		Device.Do ("click UICriticalSituation OnBtnContinue");
		ReadTo ("Perfect! You look great.");
		TakeReward ();
		// Clearing the check records 4 in CRITICAL_LIST and turns the first marker into A.
		Assert.Equal ("[4]", User ("CRITICAL_LIST").ToJsonString ());
		Assert.Equal ("A|C|C", Markers ());
	}

	[Fact]
	public void AnEndingIsChosenByAffectionThenTheRoundStartsOver ()
	{
		// Item 101 is one above 102 here, and only the first ending button is offered.
		Returning ("\"LAST_EPISODE_INDEX\":10,\"NICK\":\"Alex\",\"ITEM_LIST/101\":30,\"ITEM_LIST/102\":29");
		Device.Do ("click UILobby OnBtnEpisode");
		Assert.True (Shown<UIEndingSelector> ());
		Assert.True (Device.Button ("m_RootOfEnding_0"));
		Assert.False (Device.Button ("m_RootOfEnding_1"));
		Device.Do ("click UIEndingSelector OnBtnYS");
		ReadTo ("I'm glad I met you, Alex.");
		Assert.True (Read (() => Shown<UIFinishedEnding> ()));
		Assert.Equal ("[12]", User ("ENDING_LIST").ToJsonString ());
		// Finishing an ending records it, starts round 1, removes NICK and resets item 101 to 0;
		// with a single ending seen, no true-ending button appears.
		Assert.Equal (1, (int) User ("ROUND_OF_EPISODE"));
		Assert.Null (User ("NICK"));
		Assert.Equal (0, Item (101));
		Assert.False (Device.Button ("m_RootOfTrueEndingBtn"));

		Device.Do ("click UIFinishedEnding OnBtnBack");
		Assert.Equal (Text (600065), Label<UIFinishedEnding> ("m_LabelOfTip"));
		// Init leaves the ending screen for the title, given the longer wait of 30.
		Device.Do ("click UIFinishedEnding OnBtnInit");
		Assert.True (Device.Until (() => Shown<UITitle> () && !Shown<UIFinishedEnding> (), 30f));
	}

	[Fact]
	public void TheThirdEndingOpensTheTrueEndingWhichPlaysFromTheLobby ()
	{
		// Two endings are already recorded, so finishing a third one offers the true ending.
		Returning ("\"LAST_EPISODE_INDEX\":10,\"ENDING_LIST\":[12,13],\"ITEM_LIST/103\":30,\"NICK\":\"Alex\",\"CRITICAL_LIST\":[4]");
		Device.Do ("click UILobby OnBtnEpisode");
		Device.Do ("click UIEndingSelector OnBtnJK");
		Assert.True (Read (() => Shown<UIFinishedEnding> ()));
		Device.Do ("click UIFinishedEnding OnBtnShare");
		Assert.Contains ("Em's ending", Toast ());
		Device.Do ("click UIFinishedEnding OnBtnTrueEnding");
		Assert.True (Device.Until (() => Shown<UILobby> ()));
		// Taking the true ending sets its flag without completing it, empties all five gauges, and
		// clears the local CRITICAL_LIST and NICK.
		Assert.Equal (1, (int) User ("TRUE_ENDING"));
		Assert.Equal (0, (int) User ("COMPLETE_TRUE_ENDING"));
		Assert.Equal (5, Device.Do ("screen").Split ('\n').Count (_l => _l.Contains ("m_SpriteGauge: fill 0 ")));
		Assert.Empty (DataManager.Instance.GetGameData ().CRITICAL_LIST);
		Assert.Null (DataManager.Instance.GetGameData ().NICK);

		Device.Do ("click UILobby OnBtnEpisode");
		ReadTo ("Years later, everyone meets again on the rooftop.");
		Assert.True (Read (() => Shown<UILobby> ()));
		// Playing it from the lobby clears TRUE_ENDING and sets COMPLETE_TRUE_ENDING instead.
		Assert.Equal (0, (int) User ("TRUE_ENDING"));
		Assert.Equal (1, (int) User ("COMPLETE_TRUE_ENDING"));
	}

	[Fact]
	public void AMemoryOpensWithItsCharactersEndingAndCostsAKey ()
	{
		Returning ("\"LAST_EPISODE_INDEX\":2,\"ENDING_LIST\":[12],\"ITEM_LIST/4000\":1");
		Device.Do ("click UILobby OnBtnNextScene");
		Device.Do ("click UISpinOffButton#1 OnBtnSpinOff");
		// The second spin-off's memory is refused with a toast; escape closes the screen before
		// the first spin-off is tried.
		Device.Do ("click UIMemoryButton OnBtn");
		Assert.Equal (Text (910007), Toast ());
		Device.Do ("key escape");
		Device.Do ("click UISpinOffButton OnBtnSpinOff");
		Device.Do ("click UIMemoryButton#1 OnBtn");
		Assert.Equal (Text (600084), Toast ());
		Device.Do ("click UIMemoryButton OnBtn");
		ReadTo ("Take this key. It opens any door once.");
		TakeReward ();
		// Playing the memory records 31 in SPINOFF, uses up the single item 4000 and grants one
		// item 7003.
		Assert.Equal ("[31]", User ("SPINOFF").ToJsonString ());
		Assert.Equal (0, Item (4000));
		Assert.Equal (1, Item (7003));
	}

	[Fact]
	public void ASpinOffAsksForAKeyUnlessOwnedAndPlaysForTheTappedCharacter ()
	{
		Returning ("\"LAST_EPISODE_INDEX\":4,\"SPINOFF\":[5]");
		Device.Do ("click UILobby OnBtnEpisode");
		// After 6 of simulated time the lobby shows its monologue instead of starting a talk.
		Player.Run (6f);
		Assert.Equal (Text (600050), Label<UIMonologue> ("m_LabelTalk"));
		Device.Do ("click UISpinOffButton#1 OnBtnSpinOff");
		Assert.Equal ("Play|Change|Cancel", Choices ());
		// With the second spin-off tapped, its first choice opens a popup that is cancelled; the
		// second choice returns to the monologue.
		Device.Do ("click UIDistractorSlot OnBtn");
		Assert.Equal (Text (600067), Label<UIPopup> ("m_LabelTitle"));
		Device.Do ("click UIPopup OnBtnCancel");
		Device.Do ("click UIDistractorSlot#1 OnBtn");
		Assert.True (Shown<UIMonologue> ());

		Device.Do ("click UISpinOffButton OnBtnSpinOff");
		// The first spin-off is listed in SPINOFF, so its first choice plays at once.
		Device.Do ("click UIDistractorSlot OnBtn");
		ReadTo ("Look, the sunset! Let's remember this.");
		Assert.True (Read (() => Shown<UILobby> ()));
		// Finishing records 5 in ENDING_LIST and raises item 101 to 10.
		Assert.Equal ("[5]", User ("ENDING_LIST").ToJsonString ());
		Assert.Equal (10, Item (101));
	}

	[Fact]
	public void AGiftRaisesAffectionOncePerRoundOnlyForItsCharacterAndMayOpenAnEpisode ()
	{
		Returning ("\"LAST_EPISODE_INDEX\":2,\"ITEM_LIST/8001\":2,\"ITEM_LIST/8201\":1,\"ITEM_LIST/8202\":1");
		Device.Do ("click UILobby OnBtnNextScene");
		Device.Do ("click UISpinOffButton OnBtnSpinOff");
		Device.Do ("click UIMemoryButton OnBtn");
		// The memory button's toast is formatted with 1, and the third gift is refused with a
		// toast naming its character.
		Assert.Equal (string.Format (Text (600083), 1), Toast ());
		Device.Do ("click UIGift#2 OnBtn");
		Assert.Equal (string.Format (Text (600124), "Vi"), Toast ());

		Device.Do ("click UIGift OnBtn");
		// The first gift raises item 101 to 5 and is listed under GIFTS/101; giving it again is
		// refused although one more is owned.
		Assert.True (Device.Until (() => Label<UIMemoryPopup> ("m_LabelMessage") == Text (600189)));
		Assert.Equal (5, Item (101));
		Assert.Equal ("[8001]", User ("GIFTS/101").ToJsonString ());
		Device.Do ("click UIGift OnBtn");
		Assert.Equal (Text (600227), Toast ());

		Device.Do ("click UIGift#1 OnBtn");
		// The second gift starts an episode; it raises item 101 to 15 and is used up.
		ReadTo ("For me? I love it!");
		TakeReward ();
		Assert.Equal (15, Item (101));
		Assert.Equal (0, Item (8201));
	}
}
