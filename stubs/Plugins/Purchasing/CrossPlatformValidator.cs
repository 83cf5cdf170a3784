// Stand-in for Unity IAP's receipt validation: accepts exactly the receipts the stand-in store issued.
using System;

namespace UnityEngine.Purchasing.Security
{
	public interface IPurchaseReceipt
	{
		string productID { get; }
		string transactionID { get; }
		DateTime purchaseDate { get; }
	}

	internal sealed class StandInReceipt : IPurchaseReceipt
	{
		internal StandInReceipt(string _productId, string _transactionId, DateTime _purchaseDate)
		{
			productID = _productId;
			transactionID = _transactionId;
			purchaseDate = _purchaseDate;
		}

		public string productID { get; private set; }
		public string transactionID { get; private set; }
		public DateTime purchaseDate { get; private set; }
	}

	public class IAPSecurityException : Exception
	{ }

	public static class GooglePlayTangle
	{
		public static byte[] Data()
		{
			return new byte[0];
		}
	}

	public static class AppleTangle
	{
		public static byte[] Data()
		{
			return new byte[0];
		}
	}

	public sealed class CrossPlatformValidator
	{
		/// <summary>
		/// All three arguments are ignored, unlike Unity IAP, which checks signatures with the keys
		/// and the bundle id; Validate instead looks receipts up in StandInStore.
		/// </summary>
		public CrossPlatformValidator(byte[] _googlePublicKey, byte[] _appleRootCert, string _appBundleId)
		{ }

		public IPurchaseReceipt[] Validate(string _receipt)
		{
			IPurchaseReceipt receipt = StandInStore.FindReceipt(_receipt);
			if (receipt == null)
			{
				throw new IAPSecurityException();
			}
			return new IPurchaseReceipt[] { receipt };
		}
	}
}
