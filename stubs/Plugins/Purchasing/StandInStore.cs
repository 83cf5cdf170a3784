// Stand-in for the store behind Unity IAP: purchases fail unpaid unless a test called PayNextPurchase().
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing.Security;

namespace UnityEngine.Purchasing
{
	public sealed class StandInStore : IStoreController
	{
		internal sealed class Extensions : IExtensionProvider
		{ }

		private static bool s_bPayNext;

		private static readonly Dictionary<string, IPurchaseReceipt> s_DicReceipt = new Dictionary<string, IPurchaseReceipt>();

		// The store's own price list by product id, in the device's currency.
		private static readonly Dictionary<string, string> s_DicPrice = new Dictionary<string, string>
		{
			{ "package_1", "$4.99" },
			{ "remove_ads", "$2.99" },
			{ "ruby_pack_1", "$0.99" },
			{ "ruby_pack_2", "$4.99" },
		};

		private readonly IStoreListener m_Listener;
		private readonly ProductCollection m_Products;

		internal StandInStore(IStoreListener _listener, List<Product> _products)
		{
			m_Listener = _listener;
			m_Products = new ProductCollection(_products);
		}

		/// <summary>
		/// For tests only: the next InitiatePurchase call is paid and gets a receipt. Nothing in the
		/// game or the host calls this.
		/// </summary>
		public static void PayNextPurchase()
		{
			s_bPayNext = true;
		}

		/// <summary>
		/// What the receipt records, or null for a receipt this store never issued.
		/// </summary>
		internal static IPurchaseReceipt FindReceipt(string _receipt)
		{
			IPurchaseReceipt receipt;
			return (_receipt != null && s_DicReceipt.TryGetValue(_receipt, out receipt)) ? receipt : null;
		}

		internal static string FindPrice(string _id)
		{
			string price;
			return s_DicPrice.TryGetValue(_id, out price) ? price : string.Empty;
		}

		public ProductCollection products
		{
			get { return m_Products; }
		}

		public void InitiatePurchase(Product _product, string _payload)
		{
			if (s_bPayNext == false)
			{
				Debug.Log("[store] purchase of " + _product.definition.id + " failed: not paid");
				m_Listener.OnPurchaseFailed(_product, PurchaseFailureReason.PaymentDeclined);
				return;
			}

			s_bPayNext = false;
			string transactionId = Guid.NewGuid().ToString("N");
			_product.receipt = "{\"Store\":\"StandInStore\",\"TransactionID\":\"" + transactionId + "\",\"Payload\":\"" + _product.definition.id + "\"}";
			s_DicReceipt.Add(_product.receipt, new StandInReceipt(_product.definition.id, transactionId, DateTime.UtcNow));
			Debug.Log("[store] purchase of " + _product.definition.id + " paid, transaction " + transactionId);
			m_Listener.ProcessPurchase(new PurchaseEventArgs(_product));
		}
	}
}
