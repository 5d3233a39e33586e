/*
 * Billing singleton whose methods do no store work: Init is empty, the price getters return zero,
 * "$" and "19.99" for any id, and Purchase logs a message and then invokes onFail.
 */
using System;
using UnityEngine;

namespace Game
{
    public class Billing : Singleton<Billing>
    {
        bool initialized = false;
        bool processing = false;
        Action onInit = null;
        Action<string> onPurchaseSuccess = null;
        Action onPurchaseDeferred = null;
        Action onPurchaseCancel = null;
        Action onPurchaseFail = null;

        public void Init(Action onFinish)
        {

        }

        public decimal GetPriceCount(string purchasableId)
        {
            return new decimal(0);
        }

        public string GetPriceIso(string purchasableId)
        {
            return "$";
        }

        public string GetPrice(string purchasableId)
        {
            return "19.99";
        }

        public void Purchase(string purchasableId, Action<string> onSuccess, Action onDeferred, Action onCancel, Action onFail)
        {
            // Callers always end up in their failure path. When onFail is null, none of the
            // purchase callbacks run.
            Debug.Log("Billing.cs not implemented yet");
            if (onFail != null)
                onFail();
        }

        void PurchaseStart()
        {
        }

        void PurchaseDone()
        {
        }

        void PingServer(Action onSuccess, Action onFail)
        {
        }

        void OnEnable()
        {
        }

        void OnDisable()
        {
        }
    }
}
