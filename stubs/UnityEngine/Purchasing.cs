// Stand-in of Unity IAP (see README.md): a billing stand-in. It initialises with the products it is given
// and answers unpaid: no product has a receipt and a purchase fails (payment declined). Only a test's
// own call, StoreStandIn.MarkPaid, marks a product paid: it has a receipt, its purchase goes through
// and a restore hands it back.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Host;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule { }
    public abstract class AbstractPurchasingModule : IPurchasingModule { }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }
}

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason
    {
        PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid,
        UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown
    }

    public interface IStoreExtension { }
    public interface IStoreConfiguration { }
    public interface IAppleConfiguration : IStoreConfiguration { bool canMakePayments { get; } }
    public interface IGooglePlayConfiguration : IStoreConfiguration { void SetPublicKey(string key); }
    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
        void RegisterPurchaseDeferredListener(Action<Product> callback);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }

    public class ProductDefinition
    {
        internal ProductDefinition(string id, ProductType type) { this.id = id; storeSpecificId = id; this.type = type; }
        public string id { get; }
        public string storeSpecificId { get; }
        public ProductType type { get; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
        public string localizedTitle { get; internal set; }
        public string isoCurrencyCode { get; internal set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition) { this.definition = definition; }
        public ProductDefinition definition { get; }
        /// <summary>The store's catalogue: one price for every product.</summary>
        public ProductMetadata metadata { get; } = new ProductMetadata { localizedPriceString = "$4.99", isoCurrencyCode = "USD" };
        public bool hasReceipt => receipt != null || StoreStandIn.IsPaid(definition.id);
        public string receipt { get; internal set; }
    }

    public class ProductCollection
    {
        internal ProductCollection(Product[] all) { this.all = all; }
        public Product[] all { get; }
        public Product WithID(string id) { return all.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
        public Product purchasedProduct { get; }
    }

    public class StandardPurchasingModule : AbstractPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        sealed class Configuration : IAppleConfiguration, IGooglePlayConfiguration
        {
            public bool canMakePayments => true;
            public void SetPublicKey(string key) { }
        }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }
        public T Configure<T>() where T : IStoreConfiguration { return (T)(object)new Configuration(); }
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            if (products.All(p => p.id != id)) products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>Answers at once: the products listed, or NoProductsAvailable when there are none.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (builder.products.Count == 0) { listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable); return; }
            var store = new Store(listener, builder.products.Select(d => new Product(d) { metadata = { localizedTitle = d.id } }).ToArray());
            listener.OnInitialized(store, store);
        }

        sealed class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            readonly IStoreListener listener;
            public Store(IStoreListener listener, Product[] products) { this.listener = listener; this.products = new ProductCollection(products); }
            public ProductCollection products { get; }

            public void InitiatePurchase(string productId)
            {
                Product p = products.WithID(productId);
                if (p == null) { Debug.LogWarning("Unable to purchase unknown product with id: " + productId); return; }
                if (!StoreStandIn.IsPaid(productId)) { listener.OnPurchaseFailed(p, PurchaseFailureReason.PaymentDeclined); return; }
                // This receipt has Store and TransactionID but no Payload, unlike the receipts
                // Unity IAP gives, so code that reads the payload finds nothing there.
                p.receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"" + Guid.NewGuid().ToString("N") + "\"}";
                // The listener's Complete or Pending answer is ignored: unlike Unity IAP, a
                // pending purchase is not held back or delivered again.
                listener.ProcessPurchase(new PurchaseEventArgs(p));
            }

            public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }
            /// <summary>The restore goes through and hands back the paid products (none unless a test marked one).</summary>
            public void RestoreTransactions(Action<bool> callback)
            {
                foreach (Product p in products.all.Where(p => StoreStandIn.IsPaid(p.definition.id))) listener.ProcessPurchase(new PurchaseEventArgs(p));
                callback(true);
            }
            /// <summary>
            /// The callback is never called, so no purchase is ever deferred, unlike Unity IAP on
            /// Apple stores, where a purchase awaiting approval triggers it.
            /// </summary>
            public void RegisterPurchaseDeferredListener(Action<Product> callback) { }
        }
    }

    /// <summary>For tests only: marks a product paid, so it has a receipt and its purchase goes through. Nothing else pays.</summary>
    public static class StoreStandIn
    {
        static readonly HashSet<string> paid = new HashSet<string>();
        static StoreStandIn() { Runtime.ResetHooks += paid.Clear; }
        public static void MarkPaid(string productId) { paid.Add(productId); }
        internal static bool IsPaid(string productId) { return paid.Contains(productId); }
    }
}
