/*
 * Wraps Unity IAP for a single non-consumable full-version product and reports results through
 * three event handlers. Instance creates a GameObject carrying the component on demand, and that
 * object survives scene loads. Initialize sets up the store IDs and hands this object to
 * UnityPurchasing. Its callbacks, OnInitialized or OnInitializeFailed, store the controller and
 * raise onPurchaserInited. BuyProductID and RestorePurchases need that controller. Store results
 * then arrive in ProcessPurchase or OnPurchaseFailed, which raise onPurchaseCompleted or
 * onPurchaseFailed.
 */
using System;
using System.Linq;
using com.belvaro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;

public class UnityIAPurchaser : MonoBehaviour, IStoreListener
{
    static UnityIAPurchaser _instance;
    /// <summary>
    /// Creates a new named object with this component whenever none exists. hasInstance checks for
    /// one without creating it.
    /// </summary>
    public static UnityIAPurchaser Instance
    {
        get {
            if (_instance == null)
            {
                var go = new GameObject();
                _instance = go.AddComponent<UnityIAPurchaser>();
                go.name = "UnityIAPurchaser";
            }

            return _instance; }
    }

    public static bool hasInstance
    {
        get
        {
            if (_instance != null) return true; return false;
        }
    }

    /// <summary>
    /// Raised with null arguments on success, or with an IAPurchaseInitEventArgs carrying the
    /// reason on failure, so listeners can tell the two apart.
    /// </summary>
    public EventHandler onPurchaserInited;
    public EventHandler onPurchaseCompleted;
    /// <summary>
    /// Gets null arguments for failures found locally, and an IAPurchaseDoneEventArgs with the
    /// product for failures reported by the store.
    /// </summary>
    public EventHandler onPurchaseFailed;

    private IStoreController m_StoreController;
    private IExtensionProvider m_StoreExtensionProvider;

    private bool m_PurchaseInProgress;

    void OnEnable()
    {
        // Keeps the purchaser across scene loads so that asynchronous store callbacks still reach
        // it.
        DontDestroyOnLoad(this);
    }

    public void Initialize() {

        Debug.Log("[UnityIAPurchaser] [Initialize] started");

        // IsInitialized turns true only inside OnInitialized, so this guard sees a finished
        // initialization, not one that is still pending.
        if (IsInitialized()) {
            Debug.LogWarning("[UnityIAPurchaser] [Initialize] already initialized!");
            return;
        }

        var module = StandardPurchasingModule.Instance();
        var builder = ConfigurationBuilder.Instance(module);
        builder.Configure<IGooglePlayConfiguration>().SetPublicKey("YOUR_GOOGLE_PLAY_LICENSE_KEY");        
        // Registers one product, FullVersion. It maps to cr.iap.fullversion on Google Play and
        // WinRT, and to expansion.main on the Apple App Store.
        builder.AddProduct("FullVersion", ProductType.NonConsumable, new IDs { { "cr.iap.fullversion", "GooglePlay" }, { "cr.iap.fullversion", "WinRT" } , { "expansion.main", "AppleAppStore" }});

        Debug.Log("[UnityIAPurchaser] [Initialize] UnityPurchasing.Initialize call");

        // Returns at once. The outcome arrives later through OnInitialized or OnInitializeFailed
        // on this object.
        UnityPurchasing.Initialize(this, builder);		
    }


    public void BuyProductID(string productId)
    {
        QualeniaLogger.LogWarning("BuyProductID:" + productId);

        try {
            if (IsInitialized()) {

                var product = m_StoreController.products.WithID(productId);

                QualeniaLogger.LogWarning("Product found:" + product);

                // A product that already holds a receipt is reported as completed at once, without
                // contacting the store.
                if (product != null && product.hasReceipt) {
                    QualeniaLogger.Log(string.Format("Product has receipt: '{0}'", product.receipt));
                    if (onPurchaseCompleted != null)
                    {
                        onPurchaseCompleted(this, new IAPurchaseDoneEventArgs(product));
                    }

                }
                else if (product != null && product.availableToPurchase) {
                    Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));

                    // Buy the product, referenced by the 'product' general identifier.
                    m_StoreController.InitiatePurchase(product);
                }
                else {
                    Debug.LogWarning("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");

                    if (onPurchaseFailed != null)
                    {
                        onPurchaseFailed(this, null);
                    }
                }

            }
            else {
                Debug.LogWarning("BuyProductID FAIL. Not initialized.");

                if (onPurchaseFailed != null)
                {
                    onPurchaseFailed(this, null);
                }
            }
        } catch (Exception e) {

            Debug.LogError("BuyProductID: FAIL. Exception during purchase. " + e);

            if (onPurchaseFailed != null)
            {
                onPurchaseFailed(this, null);
            }
        }
    }

    public void RestorePurchases() {

        if (!IsInitialized()) {
            Debug.LogWarning("RestorePurchases FAIL. Not initialized.");

            if (onPurchaseFailed != null)
            {
                onPurchaseFailed(this, null);
            }

            return;
        }      

        // Restoring is attempted only on iPhone and macOS players. Every other platform reports
        // failure at once.
        if (Application.platform == RuntimePlatform.IPhonePlayer ||  Application.platform == RuntimePlatform.OSXPlayer) {
            Debug.Log("RestorePurchases started ...");

            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // The restore callback raises onPurchaseFailed whatever the result. Products that are
            // actually restored arrive separately through ProcessPurchase.
            apple.RestoreTransactions((result) => {
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");

                if (onPurchaseFailed != null)
                {
                    onPurchaseFailed(this, null);
                }
            });
        }
        else {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);

            if (onPurchaseFailed != null)
            {
                onPurchaseFailed(this, null);
            }
        }
    }

    /// <summary>
    /// Both fields are set together only in OnInitialized, so this stays false until the store has
    /// reported success.
    /// </summary>
    public bool IsInitialized() {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {

        QualeniaLogger.LogWarning("OnInitialized");

        this.m_StoreController = controller;
        this.m_StoreExtensionProvider = extensions;

        // Registers the deferred-purchase listener and starts a restore as soon as the store is
        // ready, before any listener is told.
        m_StoreExtensionProvider.GetExtension<IAppleExtensions>().RegisterPurchaseDeferredListener(OnDeferred);
        m_StoreExtensionProvider.GetExtension<IAppleExtensions>().RestoreTransactions((result) => {
            if (result) {
                Debug.Log("[UnityIAPurchaser] [RestoreTransactions] some items are restored.");
            } else {
                Debug.LogWarning("[UnityIAPurchaser] [RestoreTransactions] Restoration failed!");
            }
        });

        Debug.Log("[UnityIAPurchaser] [OnInitialized] Available items:");

        // Logs the title, description, currency code, price and price string of each purchasable
        // product, joined by " - ".
        foreach (Product item in m_StoreController.products.all)
        {
            if ( item.availableToPurchase )
            {
                QualeniaLogger.Log(string.Join(" - ",
                    new[]
                    {
                        item.metadata.localizedTitle,
                        item.metadata.localizedDescription,
                        item.metadata.isoCurrencyCode,
                        item.metadata.localizedPrice.ToString(),
                        item.metadata.localizedPriceString
                    }));
            }
        }

        // Raised after both fields are set, so IsInitialized already returns true inside the
        // handler.
        if (onPurchaserInited != null)
        {
            onPurchaserInited(this, null);
        }
    }

    public void OnInitializeFailed(InitializationFailureReason error){
        Debug.Log("[UnityIAPurchaser] [OnInitializeFailed] OnInitializeFailed InitializationFailureReason:" + error);
        QualeniaLogger.LogWarning("OnInitializeFailed:" + error);

        switch (error)
        {
            case InitializationFailureReason.PurchasingUnavailable:
                // Ask the user if billing is disabled in device settings.
                Debug.LogWarning("Billing disabled!");
                break;
            case InitializationFailureReason.AppNotKnown:
                Debug.LogError("Is your App correctly uploaded on the relevant publisher console?");
                break;
            case InitializationFailureReason.NoProductsAvailable:
                Debug.LogWarning("No products available for purchase!");
                break;
            default: break;
        }

        // Failure goes through the same handler as success, with the reason wrapped in the event
        // arguments.
        if (onPurchaserInited != null)
        {
            onPurchaserInited(this, new IAPurchaseInitEventArgs(error));
        }
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e){

        QualeniaLogger.LogWarning("ProcessPurchase:" + e.purchasedProduct);

        Debug.Log("Purchase OK: " + e.purchasedProduct.definition.id);
        Debug.Log("Receipt: " + e.purchasedProduct.receipt);


        m_PurchaseInProgress = false;

        // Completion is raised for every product the store hands to this method, whether
        // BuyProductID started it or not.
        if (onPurchaseCompleted != null)
            onPurchaseCompleted(this, new IAPurchaseDoneEventArgs(e.purchasedProduct));

        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
        // saving purchased products to the cloud, and when that save is delayed. 
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product item, PurchaseFailureReason r){

        QualeniaLogger.Log("Purchase failed: " + item.definition.id);
        QualeniaLogger.Log("Has receipt: "  + item.hasReceipt);
        QualeniaLogger.LogWarning("OnPurchaseFailed:" + r);

        m_PurchaseInProgress = false;

        // A duplicate transaction with a receipt is reported as completed rather than failed. That
        // lets an already owned product unlock as if it had just been bought.
        if (r == PurchaseFailureReason.DuplicateTransaction && item.hasReceipt) {
            QualeniaLogger.Log(string.Format("Product has receipt: '{0}'", item.receipt));
            if (onPurchaseCompleted != null)
            {
                onPurchaseCompleted(this, new IAPurchaseDoneEventArgs(item));
            }
        }
        else
        {
            if (onPurchaseFailed != null)
            {
                onPurchaseFailed(this, new IAPurchaseDoneEventArgs(item));
            }
        }
    }

    void OnTransactionsRestored(bool success) {
        Debug.Log("Transactions restored.");
    }

    /// <summary>
    /// Only logs the deferred product and raises no event. A later result for it comes through the
    /// usual purchase callbacks.
    /// </summary>
    void OnDeferred(Product item) {
        Debug.Log("Purchase deferred: " + item.definition.id);
    }
}
