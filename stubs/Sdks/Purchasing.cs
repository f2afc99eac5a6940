// Stand-in for Unity IAP (UnityEngine.Purchasing): the store answers UNPAID. Every purchase, from a purchase button
// (IAPButton) or IStoreController.InitiatePurchase, ends in the failure event of the product's buttons and in
// IStoreListener.OnPurchaseFailed. Only a test's own call to StandInStore.CompletePurchaseForTest completes one.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public enum PurchaseFailureReason
    {
        ProductUnavailable,
        PaymentDeclined
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

    public class ProductDefinition
    {
        public string id { get; }
        public string storeSpecificId { get; }
        public ProductType type { get; }

        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            storeSpecificId = id;
            this.type = type;
        }
    }

    public class ProductMetadata
    {
        // The stand-in store has no price list.
        public string localizedPriceString { get; } = string.Empty;
        public string isoCurrencyCode { get; } = string.Empty;
        public decimal localizedPrice { get; }
    }

    public class Product
    {
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; } = new ProductMetadata();
        public bool availableToPurchase { get; }
        public string transactionID { get; internal set; }
        public string receipt { get; internal set; }
        public bool hasReceipt => !string.IsNullOrEmpty(receipt);

        internal Product(ProductDefinition definition, bool availableToPurchase)
        {
            this.definition = definition;
            this.availableToPurchase = availableToPurchase;
        }
    }

    public class ProductCollection
    {
        private readonly Dictionary<string, Product> m_products = new Dictionary<string, Product>();

        internal ProductCollection(IEnumerable<Product> products)
        {
            foreach (Product p in products)
            {
                m_products[p.definition.id] = p;
            }
        }

        public Product WithID(string id)
        {
            return id != null && m_products.TryGetValue(id, out Product p) ? p : null;
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }

        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }
    }

    public interface IStoreExtension
    {
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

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

    public class StandardPurchasingModule
    {
        private static readonly StandardPurchasingModule s_instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance()
        {
            return s_instance;
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> Products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            // The module argument is ignored and each call gives a new empty builder, whereas in
            // Unity IAP the builder is set up from the purchasing module it is given.
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            Products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    [Serializable]
    public class ProductCatalogItem
    {
        public string id;
        public ProductType type;
    }

    /// <summary>
    /// As in Unity IAP, the default catalog is the JSON text asset "IAPProductCatalog" from Resources
    /// ({"products":[{"id":"...","type":0}]}); without one it is empty.
    /// </summary>
    [Serializable]
    public class ProductCatalog
    {
        public List<ProductCatalogItem> products = new List<ProductCatalogItem>();

        public ICollection<ProductCatalogItem> allProducts => products;

        public static ProductCatalog LoadDefaultCatalog()
        {
            TextAsset asset = Resources.Load("IAPProductCatalog") as TextAsset;
            ProductCatalog catalog = asset == null ? null : JsonUtility.FromJson<ProductCatalog>(asset.text);
            if (catalog == null)
            {
                return new ProductCatalog();
            }
            if (catalog.products == null)
            {
                catalog.products = new List<ProductCatalogItem>();
            }
            return catalog;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            // OnInitialized runs before Initialize returns, and OnInitializeFailed is never
            // called; Unity IAP initializes asynchronously and reports to the listener later.
            StandInStore.Initialize(listener, builder);
        }
    }

    /// <summary>
    /// The store's purchase button, as Unity IAP's IAPButton: the scene wires PurchaseProduct to its UI Button's
    /// click. The store reports to every active button of the same product id.
    /// </summary>
    public class IAPButton : MonoBehaviour
    {
        [Serializable]
        public class OnPurchaseCompletedEvent : UnityEvent<Product>
        {
        }

        [Serializable]
        public class OnPurchaseFailedEvent : UnityEvent<Product, PurchaseFailureReason>
        {
        }

        public string productId;
        public OnPurchaseCompletedEvent onPurchaseComplete = new OnPurchaseCompletedEvent();
        public OnPurchaseFailedEvent onPurchaseFailed = new OnPurchaseFailedEvent();

        private void OnEnable()
        {
            StandInStore.AddButton(this);
        }

        private void OnDisable()
        {
            StandInStore.RemoveButton(this);
        }

        public void PurchaseProduct()
        {
            StandInStore.Purchase(productId, this);
        }

        internal void ProcessPurchase(Product product)
        {
            onPurchaseComplete.Invoke(product);
        }

        internal void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            onPurchaseFailed.Invoke(product, reason);
        }
    }

    /// <summary>
    /// The stand-in store (not a Unity IAP type). It takes no payment: every purchase fails.
    /// </summary>
    public static class StandInStore
    {
        private class Controller : IStoreController
        {
            public ProductCollection products { get; }

            public Controller(ProductCollection products)
            {
                this.products = products;
            }

            public void InitiatePurchase(Product product)
            {
                Purchase(product?.definition.id, null);
            }
        }

        private class Extensions : IExtensionProvider, IAppleExtensions
        {
            public T GetExtension<T>() where T : IStoreExtension
            {
                return this is T extension ? extension : default;
            }

            public void RestoreTransactions(Action<bool> callback)
            {
                // Nothing is restored and the callback gets true at once, whereas Unity IAP on iOS
                // asks the store and replays restored purchases through ProcessPurchase.
                Debug.Log("Store: nothing to restore");
                callback?.Invoke(true);
            }
        }

        private static IStoreListener s_listener;
        private static Controller s_controller;
        private static readonly List<IAPButton> s_buttons = new List<IAPButton>();

        internal static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var products = new List<Product>();
            foreach (ProductDefinition d in builder.Products)
            {
                // Every configured product is marked available without asking any store; Unity IAP
                // sets availableToPurchase from the store's answer.
                products.Add(new Product(d, true));
            }
            s_listener = listener;
            s_controller = new Controller(new ProductCollection(products));
            Debug.Log("Store: initialized with " + products.Count + " products");
            listener.OnInitialized(s_controller, new Extensions());
        }

        internal static void AddButton(IAPButton button)
        {
            if (!s_buttons.Contains(button))
            {
                s_buttons.Add(button);
            }
        }

        internal static void RemoveButton(IAPButton button)
        {
            s_buttons.Remove(button);
        }

        /// <summary>A purchase: the store answers unpaid, so it ends in the failure events.</summary>
        internal static void Purchase(string productId, IAPButton from)
        {
            Product product = FindProduct(productId);
            PurchaseFailureReason reason = product.availableToPurchase
                ? PurchaseFailureReason.PaymentDeclined
                : PurchaseFailureReason.ProductUnavailable;
            Debug.Log(string.Format("Store: purchase of '{0}' failed ({1}): the stand-in store takes no payment",
                productId, reason));
            if (s_listener != null && !(s_listener is Object o && o == null))
            {
                // The failure reaches the listener and the buttons before InitiatePurchase or
                // PurchaseProduct returns; in Unity IAP the outcome of a purchase arrives later.
                s_listener.OnPurchaseFailed(product, reason);
            }
            foreach (IAPButton button in ButtonsFor(productId, from))
            {
                button.OnPurchaseFailed(product, reason);
            }
        }

        /// <summary>
        /// TEST ONLY: completes a purchase of productId as paid, with the given receipt, as a store would after a
        /// payment. Nothing in the game or its start calls this.
        /// </summary>
        public static Product CompletePurchaseForTest(string productId, string receipt)
        {
            Product product = FindProduct(productId);
            // The receipt is the given text as it is; a Unity IAP receipt is a JSON wrapper with
            // Store, TransactionID and Payload fields.
            product.receipt = receipt;
            product.transactionID = Guid.NewGuid().ToString("N");
            Debug.Log(string.Format("Store: test purchase of '{0}' completed, transaction {1}", productId,
                product.transactionID));
            if (s_listener != null && !(s_listener is Object o && o == null))
            {
                // The Complete or Pending answer is ignored: a Pending purchase is neither kept
                // nor delivered again, unlike Unity IAP, which redelivers it until it is
                // confirmed.
                s_listener.ProcessPurchase(new PurchaseEventArgs(product));
            }
            foreach (IAPButton button in ButtonsFor(productId, null))
            {
                button.ProcessPurchase(product);
            }
            return product;
        }

        private static Product FindProduct(string productId)
        {
            Product product = s_controller?.products.WithID(productId);
            return product ?? new Product(new ProductDefinition(productId, ProductType.Consumable), false);
        }

        private static List<IAPButton> ButtonsFor(string productId, IAPButton from)
        {
            // A copy: a handler may destroy or disable its button while the events are raised.
            var buttons = new List<IAPButton>();
            foreach (IAPButton b in s_buttons)
            {
                if (b != null && b.productId == productId)
                {
                    buttons.Add(b);
                }
            }
            if (from != null && !buttons.Contains(from))
            {
                buttons.Add(from);
            }
            return buttons;
        }
    }
}
