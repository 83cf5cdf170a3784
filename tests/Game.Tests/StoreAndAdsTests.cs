/*
 * Tests the ad and store managers end to end: each test resets the device with Device.New, drives
 * the singleton inside Player.Invoke, and waits with Device.Until for its callback before
 * asserting.
 */
using System.Collections.Generic;
using Bratara;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class StoreAndAdsTests
{
	[Fact]
	public void ARewardedAdReachesTheRewardCallback ()
	{
		Device.New ();
		// Null means the reward callback has not fired yet.
		AdmobManager.kSTATE? state = null;
		Player.Invoke (() =>
		{
			SingletonGameObject<AdmobManager>.Instance.Initialization ("YOUR_ADMOB_APP_ID");
			SingletonGameObject<AdmobManager>.Instance.AddReward (kAD.GetRuby, "YOUR_ADMOB_REWARD_UNIT_ID_1");
			SingletonGameObject<AdmobManager>.Instance.ShowReward (kAD.GetRuby, _state => state = _state);
		});

		// Until fails the test if the callback has not set a state within the 2f limit.
		Assert.True (Device.Until (() => state != null, 2f));
		Assert.Equal (AdmobManager.kSTATE.Rewarded, state);
	}

	[Fact]
	public void APurchaseFailsUnpaidAndPassesValidationWhenPaid ()
	{
		Device.New ();
		bool? initialized = null;
		List<string> results = new List<string> ();
		// Each callback becomes one string, so an error with an empty product ID and an empty
		// transaction ID reads "True,,False".
		IAPManager.OnPurchaseCallback callback = (_error, _productID, _transactionId) => results.Add (_error + "," + _productID + "," + (_transactionId != string.Empty));
		Player.Invoke (() => SingletonGameObject<IAPManager>.Instance.InitProductIds (new List<string> { "ruby_pack_1", "remove_ads" }, _ok => initialized = _ok));
		Assert.True (Device.Until (() => initialized != null, 2f) && initialized.Value);

		Player.Invoke (() => SingletonGameObject<IAPManager>.Instance.ReqPurchase (callback, "ruby_pack_1", Constants.kPAY_LOAD));
		// Only the second request is paid, because the first is sent before this call.
		StandInStore.PayNextPurchase ();
		Player.Invoke (() => SingletonGameObject<IAPManager>.Instance.ReqPurchase (callback, "ruby_pack_1", Constants.kPAY_LOAD));
		Player.Frame ();

		Assert.Equal (new[] { "True,,False", "False,ruby_pack_1,True" }, results);
	}
}
