// Stand-in for Unity IAP's receipt types (UnityEngine.Purchasing.Security) that the game's analytics takes. The validator and
// the generated receipt-key classes are not written: see README.md.
using System;

namespace UnityEngine.Purchasing.Security
{
    public interface IPurchaseReceipt
    {
        string productID { get; }
        DateTime purchaseDate { get; }
        string transactionID { get; }
    }

    public class GooglePlayReceipt : IPurchaseReceipt
    {
        public GooglePlayReceipt(string productID, string transactionID, DateTime purchaseDate)
        { this.productID = productID; this.transactionID = transactionID; this.purchaseDate = purchaseDate; }
        public string productID { get; }
        public DateTime purchaseDate { get; }
        public string transactionID { get; }
    }

    public class AppleInAppPurchaseReceipt : IPurchaseReceipt
    {
        public AppleInAppPurchaseReceipt(string productID, string transactionID, DateTime purchaseDate)
        { this.productID = productID; this.transactionID = transactionID; this.purchaseDate = purchaseDate; }
        public string productID { get; }
        public DateTime purchaseDate { get; }
        public string transactionID { get; }
    }
}
