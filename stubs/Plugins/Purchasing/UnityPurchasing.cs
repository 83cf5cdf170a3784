// Stand-in for Unity IAP: a store that knows the products it is given, prices them from its list and answers every purchase unpaid.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing.Extension
{
	public interface IPurchasingModule
	{ }
}

namespace UnityEngine.Purchasing
{
	/// <summary>
	/// Only Consumable exists here; Unity IAP also has NonConsumable and Subscription.
	/// </summary>
	public enum ProductType
	{
		Consumable
	}

	public enum InitializationFailureReason
	{
		PurchasingUnavailable,
		NoProductsAvailable,
		AppNotKnown
	}

	public enum PurchaseFailureReason
	{
		PaymentDeclined
	}

	public enum PurchaseProcessingResult
	{
		Complete
	}

	public static class GooglePlay
	{
		public const string Name = "GooglePlay";
	}

	public static class AppleAppStore
	{
		public const string Name = "AppleAppStore";
	}

	public sealed class IDs : IEnumerable
	{
		private List<KeyValuePair<string, string>> m_ListId = new List<KeyValuePair<string, string>>();

		public void Add(string _id, string _store)
		{
			m_ListId.Add(new KeyValuePair<string, string>(_store, _id));
		}

		public IEnumerator GetEnumerator()
		{
			return m_ListId.GetEnumerator();
		}
	}

	public sealed class ProductDefinition
	{
		public string id { get; internal set; }
	}

	public sealed class ProductMetadata
	{
		/// <summary>
		/// The price from the stand-in store's price list; empty for a product it doesn't sell.
		/// </summary>
		public string localizedPriceString { get; internal set; }
	}

	public sealed class Product
	{
		internal Product(string _id)
		{
			definition = new ProductDefinition { id = _id };
			metadata = new ProductMetadata { localizedPriceString = StandInStore.FindPrice(_id) };
		}

		public ProductDefinition definition { get; private set; }
		public ProductMetadata metadata { get; private set; }
		public string receipt { get; internal set; }
	}

	public sealed class ProductCollection
	{
		private readonly List<Product> m_ListProduct;

		internal ProductCollection(List<Product> _products)
		{
			m_ListProduct = _products;
		}

		public Product WithID(string _id)
		{
			return m_ListProduct.Find(product => product.definition.id == _id);
		}
	}

	public sealed class PurchaseEventArgs
	{
		internal PurchaseEventArgs(Product _product)
		{
			purchasedProduct = _product;
		}

		public Product purchasedProduct { get; private set; }
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController _controller, IExtensionProvider _extensions);
		void OnInitializeFailed(InitializationFailureReason _error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs _e);
		void OnPurchaseFailed(Product _product, PurchaseFailureReason _reason);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product _product, string _payload);
	}

	public interface IExtensionProvider
	{ }

	public sealed class StandardPurchasingModule : IPurchasingModule
	{
		public static StandardPurchasingModule Instance()
		{
			return new StandardPurchasingModule();
		}
	}

	public sealed class ConfigurationBuilder
	{
		internal readonly List<Product> m_ListProduct = new List<Product>();

		public static ConfigurationBuilder Instance(IPurchasingModule _module)
		{
			return new ConfigurationBuilder();
		}

		/// <summary>
		/// The type and store ids are ignored, unlike Unity IAP, which keeps both in the product's
		/// definition; only the id is kept.
		/// </summary>
		public void AddProduct(string _id, ProductType _type, IDs _storeIds)
		{
			m_ListProduct.Add(new Product(_id));
		}
	}

	public static class UnityPurchasing
	{
		/// <summary>
		/// The listener is called back at once, before this returns, unlike Unity IAP, which
		/// answers later, once the store has replied.
		/// </summary>
		public static void Initialize(IStoreListener _listener, ConfigurationBuilder _builder)
		{
			if (_builder.m_ListProduct.Count == 0)
			{
				Debug.Log("[store] no products");
				_listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
				return;
			}
			Debug.Log("[store] initialized with " + _builder.m_ListProduct.Count + " products");
			_listener.OnInitialized(new StandInStore(_listener, _builder.m_ListProduct), new StandInStore.Extensions());
		}
	}
}
