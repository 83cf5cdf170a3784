using System;
using UnityEngine;
using Bratara;
using Xunit;

public class BootTests
{
	[Fact]
	public void ANewDeviceDownloadsTheBundlesAndReachesTheTitle ()
	{
		Device.Start ();
		Assert.True (Device.Until (() => Device.Find<UIPopup> () != null));
		Assert.Contains ("MB", Device.Do ("screen"));

		Device.Do ("click UIPopup OnBtnConfirm");
		Assert.True (Device.Until (() => Device.Button ("m_BtnGuestLogin"), 30f));
		Assert.True (Device.Button ("m_BtnThirdPartyLogin"));

		// The kept folder still holds the downloaded bundles, so this second boot must reach the
		// title without the download popup.
		Device.New (true);
		Player.Invoke (() => Scene.Build ());
		Assert.True (Device.Until (() => Device.Button ("m_BtnGuestLogin"), 30f));
		Assert.Null (Device.Find<UIPopup> ());
	}

	// Boots a new device with that node of the server's PLATFORM_DATA/ANDROID set, restored after;
	// returns what the screen shows once the popup is up.
	private static string BootWith (string _node, string _value)
	{
		string path = "SERVER_DATA/PLATFORM_DATA/ANDROID/" + _node;
		// The node must exist: a missing node parses to null, and ToJsonString then throws.
		string old = Device.Db (path).ToJsonString ();
		Device.Db (path, _value);
		try
		{
			Device.Start ();
			Assert.True (Device.Until (() => Device.Find<UIPopup> () != null));
			return Device.Do ("screen");
		}
		finally
		{
			// The old value is restored even when the boot or an assertion fails, so later tests
			// see the original data.
			Device.Db (path, old);
		}
	}

	[Fact]
	public void TheBootStopsAtAMaintenanceWindow ()
	{
		long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds ();
		// The window runs from one hour before now to one hour after, so the boot falls inside it.
		string screen = BootWith ("CHECK_SERVER", "{\"TYPE\":910010,\"STDT\":" + (now - 3600000) + ",\"EDDT\":" + (now + 3600000) + ",\"FORMAT\":\"HH:mm\"}");
		string from = UtilManager.Instance.ParseToLocalTime (now - 3600000).ToString ("HH:mm");
		Assert.Contains (string.Format (TextManager.Instance.GetText (910010), from, UtilManager.Instance.ParseToLocalTime (now + 3600000).ToString ("HH:mm")), screen);
		// The maintenance notice comes before the download popup.
		Assert.DoesNotContain ("MB", screen);
	}

	[Fact]
	public void AnOldClientIsSentToTheStore ()
	{
		// One above the client's own code, so the client counts as too old.
		string screen = BootWith ("ESSENTIAL_VERSION", (Constants.kVERSION_CODE + 1).ToString ());
		Assert.Contains (TextManager.Instance.GetText (600246), screen);
		Device.Do ("click UIPopup OnBtnConfirm");
		Assert.Contains ("[device] open url https://store.example/app", Device.Log);
		Assert.False (Device.Button ("m_BtnGuestLogin"));
	}
}
