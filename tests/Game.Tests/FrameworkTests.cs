/*
 * Tests framework pieces on a fresh device: bundle JSON parsing, a popup's confirm action and the
 * pooling of a toast, saved volumes after a restart, the saved login type, and achievement
 * reporting that depends on the code list matching the enum. Restarts use Device.New or
 * Device.Start with true, which keeps the persistent folder while resetting the singletons, so
 * only saved data carries over.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Bratara;
using GooglePlayGames;
using UnityEngine;
using Xunit;

public class FrameworkTests
{
	[Fact]
	public void BundleDataReadsEverySizeFromItsNestedObject ()
	{
		// BUNDLE_SIZE is a nested object whose values may be whole or fractional, and each must
		// come back as a double, for example "scripts" as 3400.5.
		ASSET_BUNDLE_DATA data = ASSET_BUNDLE_DATA.ParseTo ("{\"MANIFEST_NAME\":\"Android\",\"BUNDLE_SIZE\":{\"atlas\":1200,\"scripts\":3400.5,\"sound\":56},\"TOTAL_SIZE\":4656.5,\"HASH\":\"00ff\"}");

		Assert.Equal (new Dictionary<string, double> { { "atlas", 1200 }, { "scripts", 3400.5 }, { "sound", 56 } }, data.BUNDLE_SIZE);
		Assert.Equal (4656.5, data.TOTAL_SIZE);
		Assert.Equal ("Android", data.MANIFEST_NAME);
		Assert.Equal ("00ff", data.HASH);
	}

	[Fact]
	public void APopupRunsItsConfirmActionAndAToastGoesBackToThePool ()
	{
		Device.Title ();
		int confirmed = 0;
		Player.Invoke (() =>
		{
			UIPopup popup = SingletonGameObject<GameManager>.Instance.GetObject<UIPopup> ();
			popup.UpdateUI (600188);
			popup.UpdateConfirmBtn (true, () => confirmed++, Constants.kTEXT_CONFIRM);
			popup.Show ();
		});
		// Device.Do returns the command's output, and the screen dump must list the confirm label
		// with the text OK.
		Assert.Contains ("m_LabelConfirm: OK", Device.Do ("screen"));
		Device.Do ("click UIPopup OnBtnConfirm");
		Assert.Equal (1, confirmed);
		Assert.Null (Device.Find<UIPopup> ());

		UIToast toast = null;
		Player.Invoke (() => (toast = SingletonGameObject<PoolManager>.Instance.Pop<UIToast> ()).Show (600188));
		// The toast reuses id 600188 from the popup, so its label is checked against that id's
		// English text.
		Assert.Contains ("m_Label: The ad could not be loaded.", Device.Do ("screen"));
		// After 1.6 seconds of game time the toast must be inactive, and the next Pop must hand
		// back the same instance, which shows it went back to the pool.
		Player.Run (1.6f);
		Assert.False (toast.gameObject.activeSelf);
		Assert.Same (toast, SingletonGameObject<PoolManager>.Instance.Pop<UIToast> ());
	}

	[Fact]
	public void SavedVolumesReachTheAudioSourcesAfterARestart ()
	{
		Device.New ();
		CONFIG_DATA config = DataManager.Instance.GetConfigData ();
		config.VOLUME_BGM = 0.25f;
		config.VOLUME_EFFECT = 0.5f;
		Player.Invoke (() => DataManager.Instance.SaveConfigData ());

		// The data folder is kept, so the saved volumes must reach the AudioSources tagged for BGM
		// and effects and also read back from PreferenceManager.
		Device.Start (true);
		Assert.Equal (0.25f, GameObject.FindWithTag (kTAG.AudioSourceForBGM.ToString ()).GetComponent<AudioSource> ().volume);
		Assert.Equal (0.5f, GameObject.FindWithTag (kTAG.AudioSourceForEffect.ToString ()).GetComponent<AudioSource> ().volume);
		Assert.Equal (0.5f, PreferenceManager.Instance.Load<CONFIG_DATA> ().VOLUME_EFFECT);
	}

	[Fact]
	public void TheLoginTypeComesBackAsTheSameEnumAfterARestart ()
	{
		Device.New ();
		DataManager.Instance.Initialization ();
		DataManager.Instance.SetAutoLogin (true, kLOGIN_TYPE.Google);
		Device.New (true);
		DataManager.Instance.Initialization ();
		// The stored login type is read back after a reload and parsed to the enum, and it must
		// equal the value that was saved.
		Assert.Equal (kLOGIN_TYPE.Google, DataManager.Instance.GetConfigData ().LOGIN_TYPE.Parse<kLOGIN_TYPE> ());

		// A save with auto login but no type takes it from the Facebook flag.
		Player.Invoke (() => DataManager.Instance.SetLoginState (true, false, true));
		DataManager.Instance.SetAutoLogin (true);
		Device.New (true);
		DataManager.Instance.Initialization ();
		Assert.Equal (kLOGIN_TYPE.Facebook, DataManager.Instance.GetConfigData ().LOGIN_TYPE.Parse<kLOGIN_TYPE> ());
	}

	[Fact]
	public void AchievementsReportOnlyWhenTheFileCodesMatchTheEnumByCount ()
	{
		// Codes are taken in file order and paired with kACHIEVEMENT names by index, so the
		// UseTicket code is the one at that name's position in Enum.GetNames.
		string file = File.ReadAllText (Path.Combine (Application.dataPath, "Editor Default Resources/BundleResources/Scripts/ACHIEVEMENT.json"));
		SimpleJSON.JSONArray rows = SimpleJSON.JSON.Parse (file).AsArray;
		List<string> codes = Enumerable.Range (0, rows.Count).Select (_i => rows[_i]["CODE"].Value).ToList ();
		string[] keys = Enum.GetNames (typeof (kACHIEVEMENT));
		string ticket = codes[Array.IndexOf (keys, kACHIEVEMENT.UseTicket.ToString ())];

		// A Play Games account signed in that already lists the achievement.
		Device.New ();
		Player.Invoke (() =>
		{
			PlayGamesPlatform.Activate ();
			Social.localUser.Authenticate ((bool _ok) => { });
			Social.ReportProgress (ticket, 0, (bool _ok) => { });
		});
		// Stays -1 unless LoadAchievements runs its callback before returning.
		Func<double> progress = () =>
		{
			double percent = -1;
			PlayGamesPlatform.Instance.LoadAchievements (_arr => percent = _arr.First (_a => _a.id == ticket).percentCompleted);
			return percent;
		};

		// One extra code makes the list longer than the enum, so reporting must leave the
		// achievement at 0. The run that follows with the exact list must reach 100.
		AchievementManager.Instance.Initialization (keys, codes.Concat (new[] { "ach_New" }).ToList ());
		AchievementManager.Instance.ReportProgress (kACHIEVEMENT.UseTicket);
		Assert.Equal (0, progress ());

		Device.New ();
		AchievementManager.Instance.Initialization (keys, codes);
		AchievementManager.Instance.ReportProgress (kACHIEVEMENT.UseTicket);
		Assert.Equal (100, progress ());
		PlayGamesPlatform.Instance.SignOut ();
	}
}
