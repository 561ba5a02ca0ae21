// Stand-in for Unity IAP (UnityEngine.Purchasing, classic IStoreListener API): a store that lists products at no price and takes no payment.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
	/// <summary>
	/// UnityPurchasing.Initialize hands the listener a Controller built from the builder's
	/// products. The controller's InitiatePurchase declines payment unless the static test flag is
	/// set, and each approved purchase clears that flag.
	/// </summary>
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
	public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
	public enum PurchaseProcessingResult { Complete, Pending }

	public interface IStoreListener
	{
		void OnInitializeFailed(InitializationFailureReason error);
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnPurchaseFailed(Product i, PurchaseFailureReason p);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(string productId);
	}

	public interface IExtensionProvider { }
	public interface IPurchasingModule { }

	public class StandardPurchasingModule : IPurchasingModule
	{
		static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
		public static StandardPurchasingModule Instance() { return instance; }
	}

	public class ProductDefinition
	{
		internal ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
		public string id { get; }
		public ProductType type { get; }
	}

	// No store answers with prices here.
	public class ProductMetadata
	{
		public decimal localizedPrice { get { return 0m; } }
		public string isoCurrencyCode { get { return ""; } }
	}

	public class Product
	{
		internal Product(ProductDefinition definition) { this.definition = definition; }
		public ProductDefinition definition { get; }
		public ProductMetadata metadata { get; } = new ProductMetadata();
		public string transactionID { get; internal set; }
		public override string ToString() { return definition.id; }
	}

	public class ProductCollection
	{
		internal ProductCollection(Product[] all) { this.all = all; }
		public Product[] all { get; }
		internal Product WithID(string id) { return Array.Find(all, p => p.definition.id == id); }
	}

	public class PurchaseEventArgs
	{
		internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
		public Product purchasedProduct { get; }
	}

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
		/// <summary>
		/// The modules are ignored here; in Unity IAP they choose the store to use.
		/// </summary>
		public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

		public ConfigurationBuilder AddProduct(string id, ProductType type)
		{
			if (!products.Exists(p => p.id == id)) products.Add(new ProductDefinition(id, type));
			return this;
		}
	}

	public static class UnityPurchasing
	{
		static bool approveNext;

		// Test hook: the next InitiatePurchase goes through as paid. Only a test's own call sets it.
		public static void TestApproveNextPurchase() { approveNext = true; }

		// The store answers a frame later (at once for a listener that is not a component) with the configured products.
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			Controller c = new Controller(listener, builder.products.ConvertAll(d => new Product(d)).ToArray());
			MonoBehaviour mb = listener as MonoBehaviour;
			if (mb != null && mb.isActiveAndEnabled) mb.StartCoroutine(Answer(listener, c));
			else listener.OnInitialized(c, c);
		}

		static IEnumerator Answer(IStoreListener listener, Controller c)
		{
			yield return null;
			listener.OnInitialized(c, c);
		}

		sealed class Controller : IStoreController, IExtensionProvider
		{
			readonly IStoreListener listener;
			public Controller(IStoreListener listener, Product[] all) { this.listener = listener; products = new ProductCollection(all); }
			public ProductCollection products { get; }

			// No payment can be taken: every purchase is declined, unless a test approved this one.
			public void InitiatePurchase(string productId)
			{
				Product p = products.WithID(productId);
				if (p == null) { listener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable); return; }
				if (!approveNext) { listener.OnPurchaseFailed(p, PurchaseFailureReason.PaymentDeclined); return; }
				approveNext = false;
				p.transactionID = "T" + Guid.NewGuid().ToString("N");
				// The returned PurchaseProcessingResult is ignored, so Pending keeps nothing open
				// here, while Unity IAP holds a pending purchase until it is confirmed.
				listener.ProcessPurchase(new PurchaseEventArgs(p));
			}
		}
	}
}
