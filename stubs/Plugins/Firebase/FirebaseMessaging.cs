// Stand-in for Firebase Messaging: the two events the game attaches to; no push ever arrives.
using System;

namespace Firebase.Messaging
{
	public sealed class TokenReceivedEventArgs : EventArgs
	{ }

	public sealed class MessageReceivedEventArgs : EventArgs
	{ }

	public static class FirebaseMessaging
	{
		public static event EventHandler<TokenReceivedEventArgs> TokenReceived;
		public static event EventHandler<MessageReceivedEventArgs> MessageReceived;
	}
}
