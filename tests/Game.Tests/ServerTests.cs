using System;
using System.Text.Json.Nodes;
using UnityEngine;
using Bratara;
using Xunit;

public class ServerTests
{
	// A new device signed in as a guest; returns its uid.
	private static string Guest ()
	{
		Device.Title ();
		Device.Do ("click UITitle OnBtnGuestLogin");
		Device.Do ("click UIGuestLoginPopup OnBtnGuestLogin");
		Assert.True (Device.Until (() => DataManager.Instance.GetGameData () != null));
		return FirebaseManager.Instance.GetUUID ();
	}

	private static void Call (Action<Action> _request)
	{
		bool done = false;
		Player.Invoke (() => _request (() => done = true));
		Assert.True (Device.Until (() => done));
	}

	[Fact]
	public void ServerTimeAndServerDataComeFromTheServer ()
	{
		Device.New ();
		long before = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds ();
		Call (_done => NetworkManager.Instance.ReqGetServerTime (_done));
		// The lower bound allows the server's time to be up to one second earlier than the test's
		// clock at the start.
		Assert.InRange (NetworkManager.Instance.ServerTime, before - 1000, DateTimeOffset.UtcNow.ToUnixTimeMilliseconds ());

		Call (_done => NetworkManager.Instance.ReqGetServerData (_done));
		SERVER_DATA data = DataManager.Instance.ServerData;
		Assert.Equal ("https://store.example/app", data.PLATFORM_DATA.URL);
		Assert.Equal (1, data.PLATFORM_DATA.VERSION.Find (_v => _v.VERSION_CODE == Constants.kVERSION_CODE).BUNDLE_VERSION);
		Assert.Equal (0, data.PLATFORM_DATA.CHECK_SERVER.TYPE);
		Assert.Equal (3, data.MAIL[0].REWARD.Count);
		Assert.Single (data.NOTICE);
		Assert.Equal (1, data.WRITE_LOG);
	}

	[Fact]
	public void AGuestSignInGetsANewUserAndItsWritesReachTheServer ()
	{
		string uid = Guest ();
		GAME_DATA data = DataManager.Instance.GetGameData ();
		// A new guest has clothes 1003 both equipped and owned, and holds no rubies.
		Assert.Equal (1003, data.EQUIP_CLOTHES_CODE);
		Assert.True (DataManager.Instance.HasItem (1003));
		Assert.Equal (0, DataManager.Instance.Ruby);

		Call (_done => NetworkManager.Instance.ReqSendNick ("Mira", _done));
		Call (_done => NetworkManager.Instance.ReqGetAttendanceReward (5, _done));
		JsonNode user = Device.Db ("USERS/" + uid);
		Assert.Equal ("Mira", (string) user["NICK"]);
		// The device's ruby count must equal the server's ITEM_LIST entry "5001" after the
		// attendance reward.
		Assert.Equal (DataManager.Instance.Ruby, (int) user["ITEM_LIST"]["5001"]);
		Assert.True ((long) user["ATTENDANCE_DT"] > 0);
		Assert.Equal ("ObtainAttendance", (string) user["LOG"]["TAG"]);
	}

	[Fact]
	public void AOnceCouponIsTakenByOneUserAndRefusedToTheNext ()
	{
		const string kCOUPON = "{\"STDT\":0,\"EDDT\":0,\"TYPE\":1,\"REWARD\":{\"4000\":2}}";
		// The coupon is written to the server before either guest signs in.
		Device.Db ("COUPON/ONCE/ONCE5678", kCOUPON);
		string first = Guest ();
		Player.Invoke (() => NetworkManager.Instance.ReqGetCouponData ("ONCE5678"));
		Assert.True (Device.Until (() => DataManager.Instance.GetGameData ().USED_COUPON_DATA.Count == 1));
		// The first user's uid is stored on the coupon node, and the code appears in that user's
		// USED_COUPON_DATA.
		Assert.Equal (first, (string) Device.Db ("COUPON/ONCE/ONCE5678")["UUID"]);
		Assert.Equal ("ONCE5678", (string) Device.Db ("USERS/" + first)["USED_COUPON_DATA"][0]["CODE"]);

		string second = Guest ();
		// Parsed from the original JSON, which has no UUID, so the second request goes out with
		// coupon data that looks untaken. The server must still refuse it, leaving the first uid
		// on the coupon and no used list on the second user.
		COUPON_DATA stale = DataManager.Instance.ParseToCoupon (kCOUPON);
		Player.Invoke (() => NetworkManager.Instance.ReqUseCouponTypeNotZero ("ONCE5678", stale));
		Assert.True (Device.Until (() => FirebaseManager.Instance.GetRemainPacketCount () == 0));
		Assert.Equal (first, (string) Device.Db ("COUPON/ONCE/ONCE5678")["UUID"]);
		Assert.Null (Device.Db ("USERS/" + second)["USED_COUPON_DATA"]);

		// A fresh lookup by the second user must show a toast with text 900025.
		Player.Invoke (() => NetworkManager.Instance.ReqGetCouponData ("ONCE5678"));
		Assert.True (Device.Until (() => Device.Find<UIToast> () != null));
		Assert.Equal (TextManager.Instance.GetText (900025), Device.Find<UIToast> ().GetComponentsInChildren<UILabel> (false)[0].text);
	}
}
