/*
 * Wraps Unity IAP for the game. InitializePurchasing starts the store, and OnInitialized keeps the
 * controller and extension provider in static fields, which every query depends on through
 * IsInitialized. BuySubscription caches the success and failure callbacks and the expected product
 * ID in static fields. ProcessPurchase calls the success callback only for that ID, and only after
 * ValidatePurchace accepts the receipt; OnPurchaseFailed passes the reason to the failure
 * callback. GetFormattedPrice, GetPriceAndCurrency, GetProductMetadata and AvailableToPurchase
 * fall back to "---", null or false while the store is not ready.
 */
using Game.Windows.UnityGui;
using Map.Store;
using static Map.Store.Coins;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

public class IAPManager : Singleton<IAPManager>, IStoreListener
{

    public IAPconfig m_iAPconfig;
    private static IStoreController m_StoreController = null; //Здесь вы подключаетесь к Unity IAP, это так же игровое хранилище, аккаунт и т.д.
    private static IExtensionProvider m_StoreExtensionProvider = null; //Здесь ваша связь, в зависимости от того каким связям вы будете следовать в последствии, например с гугл плеем, надо передавать дополнительную информацию - этот модуль дополнительной информации для определённой торговой площадки(для гугл плей этот модуль - Google)

    /// <summary>
    /// Only one purchase's callbacks are held, so a new BuySubscription call overwrites those of a
    /// pending one.
    /// </summary>
    private static Action m_onPurchaceCompleted;
    private static Action<PurchaseFailureReason> m_onPurchaceFailed;
    /// <summary>
    /// Set only when a purchase actually starts; ProcessPurchase ignores any product whose ID
    /// differs from it by ordinal comparison.
    /// </summary>
    private static string GameProductID = string.Empty;

    private void Start()
    {
        if (m_StoreController == null)
            Debug.Log($"{nameof(IAPManager)}: {nameof(Start)}");
    }

    //Инициализация покупок
    public void InitializePurchasing()
    {
        // A second call logs an error and returns without touching the store.
        if (IsInitialized()) //Дубликат - если инициализация уже была
        {
            Debug.LogError($"{nameof(IAPManager)}: no Initialization occured: IAPManager.cs");
            return;
        }
        // Initialize at the end is asynchronous: the result arrives later through OnInitialized or
        // OnInitializeFailed on this listener, not before this method returns.
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        m_iAPconfig.Init();
        foreach (Item item in GameCoinsConfig.Instance.List)
        {
        }

        //Инициализация торговли.
        UnityPurchasing.Initialize(this, builder);
    }

    public bool ItemBought(string ID)
    {
        // Reports true when the product has a receipt, and also whenever it cannot be bought right
        // now: store not ready, no network, or product missing or unavailable.
        if (!AvailableToPurchase(ID))
        {
            return true;
        }
        var item = m_StoreController.products.WithID(ID);
        if (item != null && item.hasReceipt)
        {
            return true;
        }
        return false;
    }

    public Product GetProduct(string ID)
    {
        return m_StoreController.products.WithID(ID);
    }

    void CreateProduct(string ID, ProductType productType, ConfigurationBuilder builder)
    {
        //надо получить актуальный IAP_ID в зависимости от платформы
        string currentPlatform = m_iAPconfig.GetCurrentPlatform();
        string platformSkuID = m_iAPconfig.GetPlatformSKUID(ID);

        if (string.IsNullOrEmpty(platformSkuID))
        {
            Debug.LogError($"{nameof(IAPManager)}: platformSkuID not found");
        }

        //Дубликат - Проверяем покупку на предмет мертвого пинга
        if (IsInitialized() && AvailableToPurchase(ID))
        {
            // Skips products the ready store already offers for sale, so they are not added to the
            // builder again.
            return;
        }

        // IDs maps the platform-specific SKU to the current platform's store name, so the store
        // sees the SKU while the game keeps using ID.
        builder.AddProduct(ID, productType, new IDs { { platformSkuID, currentPlatform } });
    }

    public bool IsInitialized()
    {
        // Both values come from OnInitialized, so this stays false until the asynchronous
        // initialization succeeds.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void BuySubscription(string GamePurchaceID, Action onComplete, Action<PurchaseFailureReason> onFailed)
    {
        // Cleared first, so a purchase that never starts leaves no expected ID for ProcessPurchase
        // to match.
        GameProductID = string.Empty;
        //cache actions
        m_onPurchaceCompleted = onComplete;
        m_onPurchaceFailed = onFailed;
        //Проверка, инициализированы ли покупки
        if (IsInitialized())
        {
            var product = m_StoreController.products.WithID(GamePurchaceID);
            if (product != null && product.availableToPurchase) //Если лоты существуют и доступны к покупке
            {
                Debug.Log(string.Format(nameof(IAPManager) + ": Purchasing product asychronously: '{0}'", product.definition.id));
                GameProductID = GamePurchaceID;
                // The outcome arrives later through ProcessPurchase or OnPurchaseFailed.
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                // This path and the not-initialized path below only log; neither cached callback
                // is invoked.
                Debug.LogError($"{nameof(IAPManager)}: BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
            Debug.LogError($"{nameof(IAPManager)}: BuyProductID FAIL. Not initialized.");
        }
    }

    //вызывается при инициализации, конфирмация, что покупка готова
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log($"{nameof(IAPManager)}: OnInitialized: PASS");
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
    }

    //Вызывается при инициализации, если произошла ошибка

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.LogError($"{nameof(IAPManager)}: Billing failed to initialize!");
        // Reasons other than the three listed get only the general error above.
        switch (error)
        {
            case InitializationFailureReason.AppNotKnown:
                Debug.LogError($"{nameof(IAPManager)}: Is your App correctly uploaded on the relevant publisher console?");
                break;
            case InitializationFailureReason.PurchasingUnavailable:
                Debug.LogError($"{nameof(IAPManager)}: Billing disabled!");
                break;
            case InitializationFailureReason.NoProductsAvailable:
                Debug.LogError($"{nameof(IAPManager)}: No products available for purchase!");
                break;
        }
    }

    //BuyProductID функция и вызывается эта функция, когда покупка пройдена успешно. 

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // Every path below ends with Complete, whether or not the product matched and whether or
        // not the receipt was valid.
        Debug.Log($"{nameof(IAPManager)}: {nameof(ProcessPurchase)}: PASS. Product: '{args.purchasedProduct.definition.id}'");
        if (string.Equals(args.purchasedProduct.definition.id, GameProductID, StringComparison.Ordinal))
        {
            //выдаем покупку

            if (ValidatePurchace(args))
            {
                if (m_onPurchaceCompleted != null)
                {
                    m_onPurchaceCompleted.Invoke();
                }
            }
        }
        else
        {
            Debug.LogError(string.Format(nameof(IAPManager) + ": ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }
        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
        // saving purchased products to the cloud, and when that save is delayed. 
        return PurchaseProcessingResult.Complete;
    }


    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.LogError($"{nameof(IAPManager)}: {nameof(OnPurchaseFailed)}: FAIL. Product: '{product.definition.storeSpecificId}', PurchaseFailureReason: {failureReason}");

        // The failure callback runs before the message box; an Unknown reason also shows a
        // connection-problem message.
        if (m_onPurchaceFailed != null)
        {
            m_onPurchaceFailed.Invoke(failureReason);
        }
        if (failureReason.Equals(PurchaseFailureReason.Unknown))
        {
            Game.Windows.UnityGui.MessageBox.Show(Game.Windows.UnityGui.MessageBox.Error.ConnectionProblem, () => { });
            return;
        }

    }
    //при покупке достать информацию об игровом продукте Id

    public ProductMetadata GetProductMetadata(string gameIAP_ID)
    {
        // Returns null when the store is not ready or the ID is unknown; GetFormattedPrice and
        // GetPriceAndCurrency treat that as no price.
        if (!IsInitialized())
            return null;

        Product item = m_StoreController.products.WithID(gameIAP_ID);
        if (item != null)
        {
            return item.metadata;
        }
        return null;
    }

    public bool AvailableToPurchase(string productId)
    {

        if (!IsInitialized())
            return false;


        // An unreachable network counts as not purchasable even when the product is listed.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return false;
        }

        var item = m_StoreController.products.WithID(productId);
        if (item != null && item.availableToPurchase)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public string GetFormattedPrice(string gameIAP_ID)
    {
        ProductMetadata metaData = GetProductMetadata(gameIAP_ID);
        if (metaData == null)
        {
            // "---" is the placeholder shown when there is no metadata or the product cannot be
            // bought now.
            return "---";
        }
        if (!AvailableToPurchase(gameIAP_ID))
        {
            return "---";
        }
        return metaData.localizedPriceString;
    }

    public void GetPriceAndCurrency(string gameIAP_ID, out string price, out string _currency)
    {
        price = "---";
        _currency = "---";
        // Unlike GetFormattedPrice, this checks neither availability nor network; only missing
        // metadata keeps the "---" placeholders.
        ProductMetadata metaData = GetProductMetadata(gameIAP_ID);
        if (metaData == null)
        {
            return;
        }

        //formated example
        //metaData.localizedPriceString
        //"779,00 ₴"

        price = metaData.localizedPrice.ToString();
        // The currency comes back as its ISO code, separate from the number above, which ToString
        // formats in the current culture.
        _currency = metaData.isoCurrencyCode;
    }

    private bool ValidatePurchace(PurchaseEventArgs args)
    {
        bool validPurchase = false;
        // The validator checks receipts against the embedded Google Play and Apple data and the
        // app's bundle identifier.
        var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);
        try
        {
            // On Google Play, result has a single product ID.
            // On Apple stores, receipts contain multiple products.
            IPurchaseReceipt[] result = validator.Validate(args.purchasedProduct.receipt);
            // For informational purposes, we list the receipt(s)
            Debug.Log("Receipt is valid. Contents:");


            // Reached only if Validate did not throw; each receipt is logged and reported as
            // revenue according to its store type.
            foreach (IPurchaseReceipt receipt in result)
            {

                Debug.Log(receipt.productID);
                Debug.Log(receipt.purchaseDate);
                Debug.Log(receipt.transactionID);


                GooglePlayReceipt google = receipt as GooglePlayReceipt;
                if (null != google)
                {
                    Debug.Log(google.transactionID);
                    Debug.Log(google.purchaseState);

                    Analytics.ReportRevenue(args.purchasedProduct, google);
                }

                AppleInAppPurchaseReceipt apple = receipt as AppleInAppPurchaseReceipt;
                if (null != apple)
                {
                    Debug.Log(apple.originalTransactionIdentifier);
                    Debug.Log(apple.subscriptionExpirationDate);
                    Debug.Log(apple.cancellationDate);
                    Debug.Log(apple.quantity);
                    Debug.Log(apple.productID);
                    Debug.Log(apple.originalPurchaseDate);
                    Debug.Log(apple.purchaseDate);
                    Debug.Log(apple.transactionID);

                    Analytics.ReportRevenue(args.purchasedProduct, apple);
                }


            }
            // Unlock the appropriate content here.
            validPurchase = true;
        }
        catch (IAPSecurityException)
        {
            // An IAPSecurityException leaves validPurchase false; any other exception is not
            // caught here and propagates out of ProcessPurchase.
            Debug.LogError("Invalid receipt, not unlocking content");
        }
        return validPurchase;
    }
}
