// Stand-in for Unity IAP (UnityEngine.Purchasing): the types the game's billing callbacks and analytics name. The game's live
// billing path is the publisher SDK over the Java bridge (unpaid); the Unity IAP store itself is used only by the file left out
// of the build (IAPManager.cs), so no store is made here and nothing is ever paid.
namespace UnityEngine.Purchasing
{
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public class ProductDefinition
    {
        public string id { get; }
        public ProductDefinition(string id) { this.id = id; }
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
        public Product(ProductDefinition definition) { this.definition = definition; }
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; } = new ProductMetadata();
        public string receipt { get; internal set; }
    }
}
