// Stand-in for Unity IAP (UnityEngine.Purchasing): store initialization with the product ids, product
// metadata and purchases. Like Unity's fake store, each product's metadata is "Fake title for <id>" at
// "$0.01". Initialization and purchases answer at the end of a frame (the next Step). A purchase is
// unpaid (OnPurchaseFailed, PaymentDeclined) unless a test has called UnityPurchasing.ApproveNextPurchase().
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }
    public enum PurchaseProcessingResult { Complete }
    /// <summary>
    /// Unity lists many failure reasons; this store only ever reports PaymentDeclined.
    /// </summary>
    public enum PurchaseFailureReason { PaymentDeclined }

    public interface IPurchasingModule { }
    public interface IExtensionProvider { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        /// <summary>
        /// A new module is made on each call; Unity's Instance() returns one shared module.
        /// </summary>
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<string> ids = new List<string>();

        public static ConfigurationBuilder Instance(IPurchasingModule module) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            ids.Add(id);
            return this;
        }
    }

    /// <summary>
    /// Initialization here never fails, so this interface has no OnInitializeFailed, which Unity's
    /// listener must implement.
    /// </summary>
    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
    }

    public class ProductMetadata
    {
        public string localizedTitle { get; internal set; }
        public string localizedPriceString { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        public bool hasReceipt { get; internal set; }
    }

    public class ProductCollection
    {
        internal Product[] all;

        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public static class UnityPurchasing
    {
        static int approved;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store(listener)
            {
                products = new ProductCollection
                {
                    all = builder.ids.Select(id => new Product
                    {
                        definition = new ProductDefinition { id = id },
                        metadata = new ProductMetadata { localizedTitle = "Fake title for " + id, localizedPriceString = "$0.01" },
                    }).ToArray(),
                },
            };
            UniRx.FrameTicker.Schedule(1, () => listener.OnInitialized(store, store));
        }

        /// <summary>Host hook for tests: the next purchase the store answers is paid.</summary>
        public static void ApproveNextPurchase() => approved++;

        class Store : IStoreController, IExtensionProvider
        {
            readonly IStoreListener listener;
            public ProductCollection products { get; set; }

            public Store(IStoreListener listener) { this.listener = listener; }

            public void InitiatePurchase(Product product)
            {
                UniRx.FrameTicker.Schedule(1, () =>
                {
                    if (approved == 0)
                    {
                        listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                        return;
                    }
                    approved--;
                    // The returned result is not read; in Unity, a Pending result leaves the
                    // purchase open until ConfirmPendingPurchase is called.
                    listener.ProcessPurchase(new PurchaseEventArgs
                    {
                        purchasedProduct = new Product { definition = product.definition, metadata = product.metadata, hasReceipt = true },
                    });
                });
            }
        }

#pragma warning disable CA2255
        [ModuleInitializer]
        internal static void RegisterReset()
        {
            EngineHost.ResetHooks += () => approved = 0;
        }
#pragma warning restore CA2255
    }
}
