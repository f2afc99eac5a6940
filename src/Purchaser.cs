using System;
using UnityEngine;
using UnityEngine.Purchasing;

//check https://docs.unity3d.com/Manual/UnityIAPPurchaseWithIDs.html
public class Purchaser : MonoBehaviourSingleton<Purchaser>, IStoreListener
{
    // Unity IAP objects 
    static IStoreController m_StoreController;
    /// <summary>
    /// Both references are static and are set only in OnInitialized. IsInitialized needs both of
    /// them to be non-null.
    /// </summary>
    static IExtensionProvider m_StoreExtensionProvider;
    // General product identifiers for the consumable and non-consumable products.
    // Use these handles in the code to reference which product to purchase. Also use these values 
    // when defining the Product Identifiers on the store.
    public static string kProductIDConsumable = "consumable";
    /// <summary>
    /// These two ids are the only ones ProcessPurchase recognises. Catalog products with any other
    /// id are logged as unrecognized.
    /// </summary>
    public static string kProductIDNonConsumable = "nonconsumable";
    /// <summary>
    /// Because the controller is static, a later instance reuses a connection that an earlier one
    /// already set up.
    /// </summary>
    void Start()
    {
        // If we haven't set up the Unity Purchasing reference
        if (m_StoreController == null)
        {
            // Begin to configure our connection to Purchasing
            InitializePurchasing();
        }
    }

    /// <summary>
    /// Registers every product from the default catalog with its type. The result arrives
    /// asynchronously through OnInitialized or OnInitializeFailed, and a call after success returns
    /// at once.
    /// </summary>
    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }
        // StandardPurchasingModule picks the store for the current platform.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        var products = ProductCatalog.LoadDefaultCatalog().allProducts;
        foreach (var p in products)
        {
            builder.AddProduct(p.id, p.type);
            Debug.Log(p.id);
        }
        UnityPurchasing.Initialize(this, builder);

    }


    private bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    /// <summary>
    /// Returns null before the controller is set, and also when the store has no product with this
    /// id.
    /// </summary>
    public Product GetProduct(string productID)
    {
        if (m_StoreController != null)
        {
            return m_StoreController.products.WithID(productID);
        }
        return null;
    }
    void BuyProductID(string productId)
    {
        // If Purchasing has been initialized ...
        if (IsInitialized())
        {
            // ... look up the Product reference with the general product identifier and the Purchasing 
            // system's products collection.
            Product product = m_StoreController.products.WithID(productId);
            // If the look up found a product for this device's store and that product is ready to be sold ...
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));// ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed asynchronously.
                m_StoreController.InitiatePurchase(product);
            }
            // Otherwise ...
            else
            {
                // ... report the product look-up failure situation  
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        // Otherwise ...
        else
        {
            // ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or 
            // retrying initiailization.
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }


    // Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
    // Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            // No restore is attempted before initialization, and no callback fires in that case.
            return;
        }
        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            // ... begin restoring purchases
            Debug.Log("RestorePurchases started ...");
            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) => {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        // Otherwise ...
        else
        {
            // We are not running on an Apple device. No work is necessary to restore purchases.
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }


    //  
    // --- IStoreListener
    //

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        Debug.Log("OnInitialized: PASS");
        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;
    }


    /// <summary>
    /// Failure is only logged. The references stay null, so IsInitialized stays false and later
    /// buys and restores refuse to run.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharvesting logs and reporting
        // this situation to Unity via Analytics
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    // Your app must handle new purchases, including both new purchases and restored purchases. Apps should enable purchased 
    // functionality contingent upon receiving a new purchase. Typically your app should record such purchases in a local database 
    // or, preferably, keep records on a server the app communicates with.
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // A consumable product has been purchased by this user.
        if (String.Equals(args.purchasedProduct.definition.id, kProductIDConsumable, StringComparison.Ordinal))
        {
            // Every branch here only logs, and no reward is granted in this method.
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
        }
        // Or ... a non-consumable product has been purchased by this user.
        else if (String.Equals(args.purchasedProduct.definition.id, kProductIDNonConsumable, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
        }
        // Or ... an unknown product has been purchased by this user.
        else
        {
            // Recognised or not, each product returns Complete, so the store treats the purchase
            // as fully handled.
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }
        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
        // saving purchased products to the cloud, and when that save is delayed. 
        return PurchaseProcessingResult.Complete;
    }


    /// <summary>
    /// Logs the store-specific id, not the generic definition id.
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }

}
