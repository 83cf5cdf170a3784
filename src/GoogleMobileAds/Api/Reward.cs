using System;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Defines the event arguments passed to a RewardedAd onUserEarnedReward event.
    /// </summary>
    public class Reward : EventArgs
    {
        /// <summary>
        /// Gets the reward type.
        /// </summary>
        public string Type
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the reward amount.
        /// </summary>
        public double Amount
        {
            // Amount is a double, so fractional rewards are kept as given.
            get;
            set;
        }
    }
}
