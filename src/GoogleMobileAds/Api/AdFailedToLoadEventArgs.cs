using System;

namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Event args passed in adFailedToLoad event handlers.
    /// </summary>
    public class AdFailedToLoadEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the message associated with the error.
        /// </summary>
        public string Message
        {
            // The public setter lets whoever raises the event fill in the message.
            get;
            set;
        }
    }
}
