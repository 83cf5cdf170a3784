using UnityEngine;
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

		Device.New (true);
		Player.Invoke (() => Scene.Build ());
		Assert.True (Device.Until (() => Device.Button ("m_BtnGuestLogin"), 30f));
		Assert.Null (Device.Find<UIPopup> ());
	}
}
