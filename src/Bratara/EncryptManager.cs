namespace Bratara
{
	using System;
	using System.Text;


	/// <summary>
	/// Optional encoding of stored preference JSON.
	/// </summary>
	public sealed class EncryptManager : SingletonObject<EncryptManager>
	{
		public enum kTYPE
		{
			None,
			Base64,
		}

		/// <summary>
		/// UTF-8 bytes of the text as Base64.
		/// </summary>
		public string EncryptBase64(string _text)
		{
			return Convert.ToBase64String(Encoding.UTF8.GetBytes(_text));
		}

		public string DecryptBase64(string _text)
		{
			return Encoding.UTF8.GetString(Convert.FromBase64String(_text));
		}
	}
}
