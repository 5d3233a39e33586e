// Stand-in for Unity IAP's receipt types (UnityEngine.Purchasing.Security) that the game's analytics names. The validator and the
// generated receipt-key classes (GooglePlayTangle, AppleTangle) are used only by the file left out of the build: see README.md.
namespace UnityEngine.Purchasing.Security
{
    public class GooglePlayReceipt
    {
        public string transactionID { get; internal set; }
    }

    public class AppleInAppPurchaseReceipt
    {
        public string transactionID { get; internal set; }
    }
}
