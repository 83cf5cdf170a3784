using GoogleMobileAds.Common.Mediation.UnityAds;
using GoogleMobileAds.Mediation;

namespace GoogleMobileAds.Api.Mediation.UnityAds
{
    public class UnityAds
    {

        /// <summary>
        /// Created once on first use of the class; every call goes through this factory-made
        /// client.
        /// </summary>
        public static readonly IUnityAdsClient client = GetUnityAdsClient();

        private static IUnityAdsClient GetUnityAdsClient()
        {
            return UnityAdsClientFactory.UnityAdsInstance();
        }


        /// <summary>
        /// Sets the GDPR Consent metadata.
        /// </summary>
        /// <param name="consent"> consent Pass `true` to indicate consent, false to indicate
        /// not consented</param>
        public static void SetGDPRConsentMetaData(bool consent)
        {
            client.SetGDPRConsentMetaData(consent);
        }
    }

}
