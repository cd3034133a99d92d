// Stand-in for Unity IAP (UnityEngine.Purchasing): initializes with the registered products; a purchase is declined unless a test sets Paid.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable
    }

    public enum PurchaseProcessingResult
    {
        Complete
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined
    }

    public enum InitializationFailureReason
    {
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
    }

    public class ProductMetadata
    {
        internal string productId;

        // The price set by a test in UnityPurchasing.Prices, "-" otherwise.
        public string localizedPriceString
        {
            get { return UnityPurchasing.Prices.TryGetValue(productId, out string price) ? price : "-"; }
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
    }

    public class ProductCollection
    {
        internal readonly List<Product> list = new List<Product>();

        public Product WithID(string id)
        {
            return list.Find(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public interface IStoreController
    {
        ProductCollection products { get; }

        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider
    {
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);

        void OnInitializeFailed(InitializationFailureReason error);

        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);

        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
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
        internal readonly ProductCollection products = new ProductCollection();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.list.Add(new Product
            {
                definition = new ProductDefinition { id = id },
                metadata = new ProductMetadata { productId = id }
            });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        // Test hooks: a purchase is paid only while Paid is true; Prices gives a product id its price text.
        public static bool Paid { get; set; }
        public static readonly Dictionary<string, string> Prices = new Dictionary<string, string>();

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            // OnInitialized is called inside Initialize, before it returns, whereas real Unity IAP
            // initializes asynchronously and calls back only after the store answers.
            listener.OnInitialized(new StoreController { listener = listener, products = builder.products }, new ExtensionProvider());
        }

        internal static void ResetStandIn()
        {
            Paid = false;
            Prices.Clear();
        }

        private class ExtensionProvider : IExtensionProvider
        {
        }

        private class StoreController : IStoreController
        {
            public IStoreListener listener;

            public ProductCollection products { get; set; }

            public void InitiatePurchase(Product product)
            {
                Debug.Log("Store: purchase of " + product.definition.id + (Paid ? " paid" : " declined"));
                if (Paid)
                {
                    // The result of ProcessPurchase is ignored and the purchase resolves inside
                    // InitiatePurchase; with real Unity IAP the answer comes later, and a Pending
                    // result keeps the purchase open until it is confirmed.
                    listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                }
                else
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                }
            }
        }
    }
}
