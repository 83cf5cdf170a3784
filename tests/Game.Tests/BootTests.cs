/*
 * Drives the game's boot on simulated devices through Device's host commands and checks where each
 * boot stops: the download prompt, the sign-in buttons, a maintenance notice or the store prompt.
 * Server settings under SERVER_DATA/PLATFORM_DATA/ANDROID are overwritten for one boot only. Their
 * previous JSON is saved first and written back in a finally block, so later tests see the old
 * value even when an assertion fails.
 */
using System;
using System.IO;
using UnityEngine;
using Bratara;
using Xunit;

public class BootTests
{
	[Fact]
	public void ANewDeviceDownloadsTheBundlesAndReachesTheTitle ()
	{
		Device.Start ();
		// A fresh device must stop at a popup whose screen text names a size in MB before anything
		// is fetched.
		Assert.True (Device.Until (() => Device.Find<UIPopup> () != null));
		Assert.Contains ("MB", Device.Do ("screen"));

		// Confirming starts the download, which gets the longer wait of 30 before both sign-in
		// buttons must be visible.
		Device.Do ("click UIPopup OnBtnConfirm");
		Assert.True (Device.Until (() => Device.Button ("m_BtnGuestLogin"), 30f));
		Assert.True (Device.Button ("m_BtnThirdPartyLogin"));

		// The scene is rebuilt on the same device, so the bundles from the first pass are expected
		// to be present and the title must come up with no popup at all.
		Device.New (true);
		Player.Invoke (() => Scene.Build ());
		Assert.True (Device.Until (() => Device.Button ("m_BtnGuestLogin"), 30f));
		Assert.Null (Device.Find<UIPopup> ());
	}

	[Fact]
	public void AReviewBuildLoadsTheBundlesOfItsStreamingAssets ()
	{
		// A fresh GUID in the folder name keeps repeated runs from writing into each other's
		// files.
		string dir = Path.Combine (Path.GetTempPath (), "game-test-streaming-" + Guid.NewGuid ().ToString ("N"));
		Directory.CreateDirectory (dir);
		string path = "SERVER_DATA/PLATFORM_DATA/ANDROID/REVIEW_VERSION";
		string old = Device.Db (path).ToJsonString ();
		// REVIEW_VERSION is set to this build's own version code, the condition the test's second
		// boot relies on.
		Device.Db (path, Constants.kVERSION_CODE.ToString ());
		try
		{
			GameServer.BundleHost bundles = new GameServer.BundleHost ();
			foreach (string name in new[] { "BundleData.json", "Android", "atlas", "scripts", "sound", "textures" })
			{
				File.WriteAllBytes (Path.Combine (dir, name), bundles.GetFile (name));
			}
			// Must be set before Device.Start, and is cleared in the finally block so later boots
			// in the same process stop reading from this folder.
			Environment.SetEnvironmentVariable ("GAME_STREAMING_DIR", dir);
			Device.Start ();
			Assert.True (Device.Until (() => Device.Button ("m_BtnGuestLogin"), 30f));

			// Only the scripts left the cache: the other three requests report back at once.
			Directory.Delete (Path.Combine (Application.persistentDataPath, "UnityCache", "scripts"), true);
			Device.Start (true);
			Assert.True (Device.Until (() => Device.Button ("m_BtnGuestLogin"), 30f));

			// No manifest, neither a file nor cached: an error, and the check starts over.
			File.Delete (Path.Combine (dir, "Android"));
			// With the manifest file gone and the whole cache deleted, no manifest is reachable
			// from either source.
			Directory.Delete (Path.Combine (Application.persistentDataPath, "UnityCache"), true);
			Device.Start (true);
			// A condition that is never true, used only to let 3 of simulated time pass; the
			// result is ignored on purpose and only the log is checked afterwards.
			Device.Until (() => false, 3f);
			Assert.DoesNotContain ("Exception", Device.Log);
		}
		finally
		{
			Environment.SetEnvironmentVariable ("GAME_STREAMING_DIR", null);
			Device.Db (path, old);
		}
	}

	// Boots a new device with that node of the server's PLATFORM_DATA/ANDROID set, restored after;
	// returns what the screen shows once the popup is up.
	private static string BootWith (string _node, string _value)
	{
		string path = "SERVER_DATA/PLATFORM_DATA/ANDROID/" + _node;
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
			Device.Db (path, old);
		}
	}

	[Fact]
	public void TheBootStopsAtAMaintenanceWindow ()
	{
		long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds ();
		// The window runs from one hour (3,600,000 ms) before now to one hour after, so the boot
		// happens inside it; TYPE is the same number later passed to GetText for the expected
		// message.
		string screen = BootWith ("CHECK_SERVER", "{\"TYPE\":910010,\"STDT\":" + (now - 3600000) + ",\"EDDT\":" + (now + 3600000) + ",\"FORMAT\":\"HH:mm\"}");
		string from = UtilManager.Instance.ParseToLocalTime (now - 3600000).ToString ("HH:mm");
		// Both bounds go through ParseToLocalTime and HH:mm, matching the FORMAT sent in the node,
		// before filling the text's two placeholders.
		Assert.Contains (string.Format (TextManager.Instance.GetText (910010), from, UtilManager.Instance.ParseToLocalTime (now + 3600000).ToString ("HH:mm")), screen);
		Assert.DoesNotContain ("MB", screen);
	}

	[Fact]
	public void AnOldClientIsSentToTheStore ()
	{
		// One above the build's version code, so this client is below the required version.
		string screen = BootWith ("ESSENTIAL_VERSION", (Constants.kVERSION_CODE + 1).ToString ());
		Assert.Contains (TextManager.Instance.GetText (600246), screen);
		Device.Do ("click UIPopup OnBtnConfirm");
		Assert.Contains ("[device] open url https://store.example/app", Device.Log);
		// After confirming, the store is opened and the guest sign-in button never appears.
		Assert.False (Device.Button ("m_BtnGuestLogin"));
	}
}
