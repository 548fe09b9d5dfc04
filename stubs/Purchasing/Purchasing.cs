// Stand-in for Unity IAP (billing): a store holding the configured products; every purchase is declined unless a test sets StandInStore.PayNextPurchase.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable }
    public enum PurchaseProcessingResult { Complete }
    public enum PurchaseFailureReason { PaymentDeclined }
    public enum InitializationFailureReason { }

    /// <summary>
    /// This interface lacks the real IStoreListener's OnInitializeFailed, and nothing here ever
    /// reports a failed start.
    /// </summary>
    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider { }

    public class ProductDefinition
    {
        public string id;
        public string storeSpecificId;
    }

    public class Product
    {
        public ProductDefinition definition;
        public bool availableToPurchase;
    }

    public class ProductCollection
    {
        public readonly List<Product> all = new List<Product>();

        public Product WithID(string id)
        {
            return all.Find(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct;
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ConfigurationBuilder
    {
        public readonly List<ProductDefinition> products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition { id = id, storeSpecificId = id });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new StandInStore(listener);
            foreach (var d in builder.products)
                store.products.all.Add(new Product { definition = d, availableToPurchase = true });
            // OnInitialized runs before Initialize returns, with every product purchasable; real
            // Unity IAP first connects to the store and calls back later.
            listener.OnInitialized(store, store);
        }
    }

    public class StandInStore : IStoreController, IExtensionProvider
    {
        /// <summary>Test switch: the next purchase is paid (then it is off again). The player never sets it.</summary>
        public static bool PayNextPurchase;

        readonly IStoreListener listener;

        public ProductCollection products { get; } = new ProductCollection();

        public StandInStore(IStoreListener listener)
        {
            this.listener = listener;
        }

        public void InitiatePurchase(Product product)
        {
            Debug.Log("Store: purchase asked: " + product.definition.id);
            // No payment is asked for: the purchase is declined unless a test has set the switch,
            // whereas the real store lets the player pay.
            if (PayNextPurchase)
            {
                PayNextPurchase = false;
                Debug.Log("Store: " + product.definition.id + " paid");
                listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
            }
            else
            {
                Debug.Log("Store: " + product.definition.id + " unpaid (" + PurchaseFailureReason.PaymentDeclined + ")");
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            }
        }
    }
}
