/*
 * End-to-end tests drive a simulated device through the title screen. Each test issues text
 * commands through Device.Do (clicks on named handlers, key presses, typing) and polls with
 * Device.Until until UI objects appear or vanish. Results are checked in the device log, in
 * database paths read or written through Device.Db, and in saved preferences. Tests that change
 * server data put it back right after the step that needs it, so later tests see the original
 * data. SignIn is the shared way to reach a signed-in guest, and the back-key test drives a host
 * process of its own.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Bratara;
using UnityEngine;
using Xunit;

public class TitleJobsTests
{
	// A new device signed in as a guest, the notices up.
	private static void SignIn ()
	{
		Device.Title ();
		Device.Do ("click UITitle OnBtnGuestLogin");
		// The popup's own button can only be clicked once the popup exists.
		Assert.True (Device.Until (() => Device.Find<UIGuestLoginPopup> () != null));
		Device.Do ("click UIGuestLoginPopup OnBtnGuestLogin");
		// Waiting for the progress indicator to go as well means the sign-in round trip has
		// finished, not just that the notice opened.
		Assert.True (Device.Until (() => Device.Find<UINotice> () != null && Device.Find<UINetworkProgress> () == null));
	}

	private static string Uid ()
	{
		return FirebaseManager.Instance.GetUUID ();
	}

	private static string Text (int _id)
	{
		return TextManager.Instance.GetText (_id);
	}

	[Fact]
	public void AGuestSignsInSeesTheNoticesAndTheStartButton ()
	{
		// Four notices, the second's image missing: the ones after it still stack below.
		System.Text.Json.Nodes.JsonNode notices = Device.Db ("SERVER_DATA/NOTICE");
		string notice = notices[0].ToJsonString ();
		// Four copies of the first notice go up, with the second's image name changed so that its
		// image is missing.
		Device.Db ("SERVER_DATA/NOTICE", "[" + notice + "," + notice.Replace ("notice_01", "notice_00") + "," + notice + "," + notice + "]");
		SignIn ();
		// The original notices go back as soon as sign-in has loaded the altered list.
		Device.Db ("SERVER_DATA/NOTICE", notices.ToJsonString ());
		// Expected slot heights are 0, -240, -240, -480: each slot with an image moves the next
		// one down 240, and the slot without an image adds no step.
		Assert.True (Device.Until (() => string.Join ("|", Device.Find<UINotice> ().GetComponentsInChildren<UINoticeSlot> (false).Select (_s => _s.transform.localPosition.y)) == "0|-240|-240|-480", 5f));
		Assert.NotEmpty (Uid ());
		// Once signed in, the guest login button is no longer shown.
		Assert.False (Device.Button ("m_BtnGuestLogin"));
		Device.Do ("click UINoticeSlot OnBtn");
		Assert.Contains ("[device] open url https://store.example/notice/1", Device.Log);

		// Escape closes the notices, and only then does the start button appear.
		Device.Do ("key escape");
		Assert.True (Device.Until (() => Device.Button ("m_BtnStartGame")));
		Assert.Null (Device.Find<UINotice> ());
	}

	[Fact]
	public void GoogleSignsInThroughPlayGames ()
	{
		Device.Title ();
		Device.Do ("click UITitle OnBtnThirdPartyLogin");
		Assert.True (Device.Until (() => Device.Find<UINotice> () != null));
		// The device log entry shows that sign-in went through Play Games.
		Assert.Contains ("[playgames]", Device.Log);
		Assert.Equal ((int) kLOGIN_TYPE.Google, PreferenceManager.Instance.Load<CONFIG_DATA> ().LOGIN_TYPE);
	}

	[Fact]
	public void TheNextStartSignsInAloneAndTheBroadcastMailIsInTheMailbox ()
	{
		SignIn ();
		string uid = Uid ();
		// Signing in copies the broadcast mail keyed 1577836800000 into the user's own mailbox.
		Assert.NotNull (Device.Db ("USERS/" + uid + "/MAIL/1577836800000"));

		// The mail claimed (gone from the mailbox) stays gone; a mail sent since arrives.
		string sent = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds ().ToString ();
		Device.Db ("USERS/" + uid + "/MAIL/1577836800000", "null");
		Device.Db ("SERVER_DATA/MAIL/" + sent, "{\"MAIL_ID\":\"" + sent + "\",\"TITLE\":\"T\",\"MESSAGE\":\"M\",\"STDT\":0,\"EDDT\":4102444800000}");
		// A fresh start on the same device, with the scene rebuilt on the player thread; the
		// stored sign-in must carry it past the title without any clicks.
		Device.New (true);
		Player.Invoke (() => Scene.Build ());
		// The longer wait covers the whole automatic sign-in and mail sync.
		Assert.True (Device.Until (() => Device.Find<UINotice> () != null, 30f));
		// The server mail is removed once delivered, so it does not reach other tests.
		Device.Db ("SERVER_DATA/MAIL/" + sent, "null");
		// An unchanged uid shows the stored account was reused rather than a new one made.
		Assert.Equal (uid, Uid ());
		Assert.Null (Device.Db ("USERS/" + uid + "/MAIL/1577836800000"));
		Assert.NotNull (Device.Db ("USERS/" + uid + "/MAIL/" + sent));
		Assert.Contains (DataManager.Instance.GetGameData ().MAIL, _m => _m.MAIL_ID == sent);
	}

	// Types a code, submits it, returns the toast it gives.
	private static string Coupon (string _code)
	{
		// Waiting for any earlier toast to close ensures the toast read below belongs to this
		// submit.
		Assert.True (Device.Until (() => Device.Find<UIToast> () == null));
		Device.Do ("type UICoupon m_LabelOfCode " + _code);
		Device.Do ("click UICoupon OnBtnSummit");
		Assert.True (Device.Until (() => Device.Find<UIToast> () != null));
		return Device.Find<UIToast> ().GetComponentsInChildren<UILabel> (false)[0].text;
	}

	[Fact]
	public void CouponsAreCheckedAndAValidOneGivesItsRewardByMailOnce ()
	{
		SignIn ();
		Device.Do ("click UITitle OnBtnCoupone");
		Assert.True (Device.Until (() => Device.Find<UICoupon> () != null));

		// Empty, malformed and unknown codes all get the same text.
		Assert.Equal (Text (900023), Coupon (""));
		Assert.Equal (Text (900023), Coupon ("AB-12"));
		Assert.Equal (Text (900023), Coupon ("ZZZZ9999"));
		Assert.Equal (Text (900025), Coupon ("USED4321"));
		Assert.Equal (Text (900024), Coupon ("OLD12345"));
		Assert.Equal (Text (900019), Coupon ("FREE1234RUBY"));
		// Submitting the valid code a second time gets the same text as the already-used USED4321.
		Assert.Equal (Text (900025), Coupon ("FREE1234RUBY"));

		string mail = Device.Db ("USERS/" + Uid () + "/MAIL").ToJsonString ();
		// The reward arrives as mail, not straight into the inventory.
		Assert.Contains ("\"TYPE\":3", mail);
		Assert.Contains ("\"ITEM_CODE\":5001,\"QTY\":50", mail);
		// The claimed code is recorded at index 0 of the user's used-coupon list.
		Assert.Equal ("FREE1234RUBY", (string) Device.Db ("USERS/" + Uid () + "/USED_COUPON_DATA/0/CODE"));
	}

	[Fact]
	public void KoreanIsSavedAndTheGameRestartsToTheTitle ()
	{
		Device.Title ();
		Device.Do ("click UITitle OnBtnLangauge");
		Assert.True (Device.Until (() => Device.Find<UILanguage> () != null));
		Device.Do ("click UILanguage OnBtnKR");

		// Picking Korean passes through UIValidClient; the title coming back with its guest button
		// shows the restart.
		Assert.True (Device.Until (() => Device.Find<UIValidClient> () != null));
		Assert.True (Device.Until (() => Device.Find<UIValidClient> () == null && Device.Button ("m_BtnGuestLogin")));
		Assert.Null (Device.Find<UILanguage> ());
		Assert.Equal ("Korean", PreferenceManager.Instance.Load<CONFIG_DATA> ().LANGUAGE);
	}

	[Fact]
	public void SettingsApplySoundVibrationAndPushAtOnceSaveThemAndOpenTheLinks ()
	{
		SignIn ();
		Device.Do ("key escape");
		Assert.True (Device.Until (() => Device.Button ("m_BtnStartGame")));
		Device.Do ("click UITitle OnBtnConfig");
		UIConfig config = null;
		Assert.True (Device.Until (() => (config = Device.Find<UIConfig> ()) != null));
		// The slider values are set directly, then their handlers are clicked so that the config
		// applies them.
		config.GetComponentsInChildren<UISlider> (false).First (_s => _s.name == "m_SliderBGM").value = 0.25f;
		config.GetComponentsInChildren<UISlider> (false).First (_s => _s.name == "m_SliderEffect").value = 0.5f;
		Device.Do ("click UIConfig OnChangeBGMVolume");
		Device.Do ("click UIConfig OnChangeEffectVolume");
		Assert.Equal (0.25f, GameObject.FindWithTag (kTAG.AudioSourceForBGM.ToString ()).GetComponent<AudioSource> ().volume);
		Assert.Equal (0.5f, GameObject.FindWithTag (kTAG.AudioSourceForEffect.ToString ()).GetComponent<AudioSource> ().volume);

		Device.Do ("click UIConfig OnBtnVibrateOnOff false");
		// A vibration request made on the player thread must leave no PlayVibrator entry once
		// vibration is off.
		Player.Invoke (() =>
		{
			AndroidManager.Instance.Initialization ();
			UtilManager.Instance.Vibrator (100);
		});
		Assert.DoesNotContain ("PlayVibrator", Device.Log);
		Device.Do ("click UIConfig OnBtnPushOnOff false");
		Assert.Contains ("label m_LabelOfPushState: " + Text (600261), Device.Do ("screen"));

		Device.Do ("click UIConfig OnBtnFAQ");
		Device.Do ("click UIConfig OnBtnMail");
		Assert.Contains ("[device] open url https://support.example/faq", Device.Log);
		// The log is cut from the mailto link onward and unescaped so the body lines can be
		// matched.
		string mail = Uri.UnescapeDataString (Device.Log.Substring (Device.Log.IndexOf ("[device] open url mailto:")));
		Assert.Contains ("BUNDLE VERSION : 1\n", mail);
		Assert.Contains ("LOGIN : Guest\n", mail);

		Device.Do ("key escape");
		Assert.True (Device.Until (() => Device.Find<UIConfig> () == null));
		CONFIG_DATA saved = PreferenceManager.Instance.Load<CONFIG_DATA> ();
		// The saved values are read only after escape has closed the config.
		Assert.Equal (new object[] { 0.25f, 0.5f, false, false }, new object[] { saved.VOLUME_BGM, saved.VOLUME_EFFECT, saved.VIBRATE, saved.PUSH });
	}

	[Fact]
	public void SignOutForgetsTheUserAndTheTitleAsksForSignInAgain ()
	{
		SignIn ();
		Device.Do ("key escape");
		Assert.True (Device.Until (() => Device.Button ("m_BtnStartGame")));
		Device.Do ("click UITitle OnBtnConfig");
		Assert.True (Device.Until (() => Device.Find<UIConfig> () != null));
		Device.Do ("click UIConfig OnBtnSignOut");
		// Sign-out first asks for confirmation, and only the confirm acts.
		Assert.Contains (Text (910008), Device.Do ("screen"));

		Device.Do ("click UIPopup OnBtnConfirm");
		Assert.True (Device.Until (() => Device.Find<UIValidClient> () == null && Device.Button ("m_BtnGuestLogin")));
		// Both the stored uid key and auto-login are cleared.
		Assert.False (PlayerPrefs.HasKey (FirebaseManager.kUUID_KEY));
		Assert.False (PreferenceManager.Instance.Load<CONFIG_DATA> ().AUTO_LOGIN);
	}

	// The confirm ends the process itself (UtilManager.KillApp), so a second start of the same
	// device runs in a host apart.
	[Fact]
	public void TheBackKeyOnTheTitleAsksThenQuits ()
	{
		Device.Title ();
		// Host.dll beside the test assembly is run through dotnet and scripted through its
		// standard input.
		ProcessStartInfo start = new ProcessStartInfo ("dotnet", Path.Combine (AppContext.BaseDirectory, "Host.dll"));
		start.RedirectStandardInput = true;
		start.RedirectStandardOutput = true;
		using (Process host = Process.Start (start))
		{
			host.StandardInput.Write ("wait 5\nkey escape\nwait 1\nscreen\nclick UIPopup OnBtnConfirm\nwait 5\nquit\n");
			string output = host.StandardOutput.ReadToEnd ();
			host.WaitForExit ();
			// Only the last screen dump is checked, which must show the quit popup.
			Assert.Contains ("[910] UIPopup", output.Substring (output.LastIndexOf ("> screen")));
			// The absence of "bye" means the host never reached its own quit command.
			Assert.DoesNotContain ("bye", output);
		}
	}
}
