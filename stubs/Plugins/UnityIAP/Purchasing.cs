// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that knows the products the game configures but takes no payment.
// Every purchase fails as PurchasingUnavailable, unless a test's own call has approved that product (ApproveForTest).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public interface IExtensionProvider { }
    public interface IPurchasingModule { }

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

    // Store-specific ids of a product: id per store name.
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly Dictionary<string, string> m_ids = new Dictionary<string, string>();
        public void Add(string id, params string[] stores) { foreach (string s in stores) m_ids[s ?? string.Empty] = id; }
        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return m_ids.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class ProductDefinition
    {
        public string id { get; }
        public string storeSpecificId { get; }
        public ProductType type { get; }
        public ProductDefinition(string id, string storeSpecificId, ProductType type) { this.id = id; this.storeSpecificId = storeSpecificId; this.type = type; }
    }

    // The store sends no prices here: the price is 0 and its strings are empty.
    public class ProductMetadata
    {
        public string localizedPriceString { get; } = string.Empty;
        public string isoCurrencyCode { get; } = string.Empty;
        public decimal localizedPrice { get; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition) { this.definition = definition; }
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; } = new ProductMetadata();
        public bool availableToPurchase { get { return true; } }
        public bool hasReceipt { get { return receipt != null; } }
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }
    }

    public class ProductCollection
    {
        readonly List<Product> m_products;
        internal ProductCollection(List<Product> products) { m_products = products; }
        public Product[] all { get { return m_products.ToArray(); } }
        public Product WithID(string id) { return m_products.Find(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
        public Product purchasedProduct { get; }
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static readonly StandardPurchasingModule s_instance = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() { return s_instance; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<Product> products = new List<Product>();
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            string storeId = id;
            if (storeIDs != null) foreach (var pair in storeIDs) { storeId = pair.Value; break; }
            products.RemoveAll(p => p.definition.id == id);
            products.Add(new Product(new ProductDefinition(id, storeId, type)));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        static readonly HashSet<string> s_approved = new HashSet<string>();
        static int s_transactions;

        // For tests only: lets the next purchase of this product succeed (with a stand-in receipt).
        public static void ApproveForTest(string productId) { s_approved.Add(productId); }

        // Answers the listener on the next frame, as a store would.
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            EngineLoop.Post(() =>
            {
                if (builder.products.Count == 0) listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                else listener.OnInitialized(new Controller(listener, builder.products), new Extensions());
            });
        }

        sealed class Extensions : IExtensionProvider { }

        sealed class Controller : IStoreController
        {
            readonly IStoreListener m_listener;
            public ProductCollection products { get; }
            internal Controller(IStoreListener listener, List<Product> list) { m_listener = listener; products = new ProductCollection(new List<Product>(list)); }

            public void InitiatePurchase(Product product)
            {
                EngineLoop.Post(() =>
                {
                    if (product == null || !s_approved.Remove(product.definition.id))
                    {
                        m_listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable);
                        return;
                    }
                    product.transactionID = "test-" + (++s_transactions);
                    product.receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"\"}";
                    m_listener.ProcessPurchase(new PurchaseEventArgs(product));
                });
            }
        }
    }
}
