// Stand-in for Unity IAP's receipt validation (UnityEngine.Purchasing.Security). The stand-in store signs no receipts, so the
// validator accepts none. The generated receipt-key classes (GooglePlayTangle, AppleTangle) are keys and are not written:
// see README.md.
using System;

namespace UnityEngine.Purchasing.Security
{
    public class IAPSecurityException : Exception
    {
        public IAPSecurityException() { }
        public IAPSecurityException(string message) : base(message) { }
    }

    public interface IPurchaseReceipt
    {
        string productID { get; }
        DateTime purchaseDate { get; }
        string transactionID { get; }
    }

    public enum GooglePurchaseState { Purchased, Cancelled, Refunded }

    public class GooglePlayReceipt : IPurchaseReceipt
    {
        public string productID { get; internal set; }
        public DateTime purchaseDate { get; internal set; }
        public string transactionID { get; internal set; }
        public GooglePurchaseState purchaseState { get; internal set; }
    }

    public class AppleInAppPurchaseReceipt : IPurchaseReceipt
    {
        public string productID { get; internal set; }
        public DateTime purchaseDate { get; internal set; }
        public string transactionID { get; internal set; }
        public string originalTransactionIdentifier { get; internal set; }
        public DateTime originalPurchaseDate { get; internal set; }
        public DateTime subscriptionExpirationDate { get; internal set; }
        public DateTime cancellationDate { get; internal set; }
        public int quantity { get; internal set; }
    }

    public class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId) { }

        // No receipt here carries a store signature, so every one is refused.
        public IPurchaseReceipt[] Validate(string unityIAPReceipt)
        {
            throw new IAPSecurityException("the receipt carries no store signature");
        }
    }
}
