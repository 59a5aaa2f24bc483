// Stand-in for Unity IAP (UnityEngine.Purchasing) and the phone's billing: Initialize hands the
// listener a controller holding the products that the builder added. No payment can be made on
// this machine: every purchase answers unpaid through OnPurchaseFailed. Only a test's own call to
// PayNextPurchases makes it pay, and then ProcessPurchase is called.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum PurchaseProcessingResult { Complete, Pending }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

	public interface IExtensionProvider { }

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
		void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
	}

	public static class GooglePlay { public const string Name = "GooglePlay"; }

	public class IDs : IEnumerable<KeyValuePair<string, string>>
	{
		readonly Dictionary<string, string> ids = new Dictionary<string, string>();
		public void Add(string id, params string[] stores) { foreach (var s in stores) ids[s] = id; }
		internal string For(string store) { return ids.TryGetValue(store, out var id) ? id : null; }
		public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return ids.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
	}

	public class ProductDefinition
	{
		public string id { get; internal set; }
		public string storeSpecificId { get; internal set; }
		public ProductType type { get; internal set; }
	}

	public class ProductMetadata
	{
		/// <summary>The store sets the price; with no store here it is unknown.</summary>
		public string localizedPriceString { get { return "-"; } }
	}

	public class Product
	{
		public ProductDefinition definition { get; internal set; }
		public ProductMetadata metadata { get; } = new ProductMetadata();
		/// <summary>
		/// Always true here; in Unity IAP a product the store did not return is not available to
		/// purchase.
		/// </summary>
		public bool availableToPurchase { get { return true; } }
	}

	public class ProductCollection
	{
		internal readonly List<Product> all = new List<Product>();
		public Product WithID(string id) { return all.FirstOrDefault(p => p.definition.id == id); }
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct { get; internal set; }
	}

	public class StandardPurchasingModule
	{
		public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
	}

	public class ConfigurationBuilder
	{
		internal readonly ProductCollection products = new ProductCollection();
		public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }
		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
		{
			products.all.Add(new Product { definition = new ProductDefinition { id = id, type = type, storeSpecificId = storeIDs.For(GooglePlay.Name) ?? id } });
			return this;
		}
	}

	public static class UnityPurchasing
	{
		class Controller : IStoreController, IExtensionProvider
		{
			internal IStoreListener listener;
			public ProductCollection products { get; internal set; }
			public void InitiatePurchase(Product product)
			{
				Debug.Log("[billing] purchase " + product.definition.id + (paying ? ": paid" : ": unpaid"));
				// The ProcessPurchase result is ignored, so Pending has no effect here. In Unity a
				// Pending result keeps the purchase open until ConfirmPendingPurchase.
				if (paying) listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
				else listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
			}
		}

		static bool paying;
		/// <summary>For a test's own call only: the purchases after it are paid.</summary>
		public static void PayNextPurchases(bool pay) { paying = pay; }

		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var controller = new Controller { listener = listener, products = builder.products };
			Debug.Log("[billing] initialised with " + string.Join(", ", builder.products.all.Select(p => p.definition.id)));
			// OnInitialized is called before Initialize returns, and OnInitializeFailed never is.
			// In Unity IAP initialisation is asynchronous and can fail.
			listener.OnInitialized(controller, controller);
		}
	}
}
