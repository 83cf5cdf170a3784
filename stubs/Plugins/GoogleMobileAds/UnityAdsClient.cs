// Stand-in for the Unity Ads mediation client of Google Mobile Ads: the consent call writes one "[ads] " line.
using GoogleMobileAds.Common.Mediation.UnityAds;
using UnityEngine;

namespace GoogleMobileAds.Common.Mediation.UnityAds
{
	public interface IUnityAdsClient
	{
		void SetGDPRConsentMetaData(bool consent);
	}
}

namespace GoogleMobileAds.Mediation
{
	public static class UnityAdsClientFactory
	{
		private sealed class UnityAdsClient : IUnityAdsClient
		{
			public void SetGDPRConsentMetaData(bool _consent)
			{
				Debug.Log("[ads] unity ads GDPR consent " + _consent);
			}
		}

		public static IUnityAdsClient UnityAdsInstance()
		{
			return new UnityAdsClient();
		}
	}
}
