/*
 * Wraps Unity IAP for consumable products. InitProductIds registers the ids and starts
 * initialisation with this object as store listener, reporting the outcome through the init
 * callback. ReqPurchase allows one purchase at a time and keeps the caller's callback until the
 * store answers through ProcessPurchase or OnPurchaseFailed. Receipts are validated before success
 * is reported, and GetProductPriceString reads localized prices once initialisation is done.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using UnityEngine.Purchasing.Security;

namespace Bratara
{
	public sealed class IAPManager : SingletonGameObject<IAPManager>, IStoreListener
	{
		private IStoreController m_Controller;

		private bool m_bPurchaseInProgress;

		private OnPurchaseCallback m_OnPurchaseCallback;

		private OnRestorePurchaseCallback m_OnRestorePurchaseCallback;

		private System.Action<bool> m_ActionOfInitCallback;

		public delegate void OnPurchaseCallback (bool _error, string _productID = "", string _transactionId = "");

		public delegate void OnRestorePurchaseCallback (string _productID);

		public IAPManager ()
		{
		}

		public override void DisposeObject ()
		{
			m_OnPurchaseCallback = null;

			Destroy (CacheGameObject);
		}

		public void InitProductIds (IList<string> _ids, System.Action<bool> _callback)
		{
			m_ActionOfInitCallback = _callback;

			StandardPurchasingModule standaloneModule = StandardPurchasingModule.Instance ();
			ConfigurationBuilder builder = ConfigurationBuilder.Instance (standaloneModule);

			for (int i = 0, max = _ids.Count; i < max; i++)
			{
				string kind = _ids[i];
				// Each id is used unchanged as the store id on both Google Play and the Apple App
				// Store.
				builder.AddProduct (kind, ProductType.Consumable, new IDs {
					{ kind, GooglePlay.Name },
					{ kind, AppleAppStore.Name }
				});
			}

			UnityPurchasing.Initialize (this, builder);
		}

		public void SetRestoreCallback (OnRestorePurchaseCallback _callback)
		{
		}

		public void OnInitialized (IStoreController _controller, IExtensionProvider _extensions)
		{
			m_Controller = _controller;
			// The init callback is called once and then cleared, so it must be non-null when the
			// store answers.
			m_ActionOfInitCallback (true);
			m_ActionOfInitCallback = null;
		}

		public void OnInitializeFailed (InitializationFailureReason _error)
		{
			switch (_error)
			{
				case InitializationFailureReason.AppNotKnown:
					break;

				case InitializationFailureReason.NoProductsAvailable:
					break;

				case InitializationFailureReason.PurchasingUnavailable:
					break;
			}

			m_ActionOfInitCallback (false);
			m_ActionOfInitCallback = null;
		}

		public void RestoreTransaction ()
		{
		}

		public PurchaseProcessingResult ProcessPurchase (PurchaseEventArgs _e)
		{
			// Any processed purchase ends the in-progress state, including one delivered with no
			// request pending.
			m_bPurchaseInProgress = false;

			if (m_OnPurchaseCallback != null)
			{
				try
				{
					var validator = new CrossPlatformValidator (GooglePlayTangle.Data (), AppleTangle.Data (), Application.identifier);

					// A receipt that fails validation throws IAPSecurityException, which is
					// reported as an error with empty ids.
					IPurchaseReceipt[] result = validator.Validate (_e.purchasedProduct.receipt);

					foreach (IPurchaseReceipt p in result)
					{
						long epoch = ExtensionManager.ParseToEpoch (p.purchaseDate);
						// The callback runs once per receipt in the result and is kept afterwards,
						// unlike in OnPurchaseFailed.
						m_OnPurchaseCallback (false, p.productID, p.transactionID);
					}
				}
				catch (IAPSecurityException)
				{
					m_OnPurchaseCallback (true, string.Empty, string.Empty);
				}

				// Complete is returned in every case, so the store treats the purchase as finished
				// even when no callback was waiting.
				return PurchaseProcessingResult.Complete;
			}
			else
			{
				return PurchaseProcessingResult.Complete;
			}
		}

		public void OnPurchaseFailed (Product _product, PurchaseFailureReason _reason)
		{
			m_bPurchaseInProgress = false;

			if (m_OnPurchaseCallback != null)
			{
				m_OnPurchaseCallback (true, string.Empty, string.Empty);
				m_OnPurchaseCallback = null;
			}
		}

		public void ReqPurchase (OnPurchaseCallback _callback, string _productID, string _payLoad)
		{
			if (m_bPurchaseInProgress)
			{
				// A second request while one is pending fails at once, without replacing the first
				// callback.
				_callback (true, string.Empty, string.Empty);
				return;
			}

			if (m_Controller == null)
			{
				// Without a controller, the base Initialization runs and this request still fails
				// immediately, so the caller must retry.
				Initialization ();
				_callback (true, string.Empty, string.Empty);
				return;
			}

			Product product = m_Controller.products.WithID (_productID);
			if (product == null)
			{
				_callback (true, string.Empty, string.Empty);
				return;
			}

			m_OnPurchaseCallback = _callback;
			m_bPurchaseInProgress = true;

			m_Controller.InitiatePurchase (product, _payLoad);
		}

		private void OnDeferred (Product _item)
		{
			Debug.Log ("Purchase deferred: " + _item.definition.id);
		}

		public string GetProductPriceString (string _productID)
		{
			// Requires a completed initialisation, because m_Controller is used without a check;
			// an unknown id returns null.
			Product product = m_Controller.products.WithID (_productID);

			if (product == null)
			{
				return null;
			}

			var metadata = product.metadata;

			string priceString = metadata.localizedPriceString;

			return priceString;
		}
	}
}
