// Stand-in for Unity IAP (UnityEngine.Purchasing), a billing service: the store initialises on
// the next frame, and every purchase is answered unpaid (PaymentDeclined). Only a test, through
// the internal ApprovePurchases switch, can let a purchase through.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public enum PurchaseProcessingResult { Complete, Pending }

    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public interface IPurchasingModule { }

    public interface IExtensionProvider { }

    public interface IStoreController
    {
        ProductCollection products { get; }

        void InitiatePurchase(string productId);

        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);

        void OnInitializeFailed(InitializationFailureReason error);

        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);

        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public sealed class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public sealed class ConfigurationBuilder
    {
        internal readonly List<Product> products = new List<Product>();

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

        /// <summary>
        /// The product type is ignored and the Product keeps only its id, while Unity IAP records
        /// the type in the product's definition.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new Product(id));
            return this;
        }
    }

    public sealed class Product
    {
        internal readonly string id;

        internal Product(string id) { this.id = id; }
    }

    public sealed class ProductCollection
    {
        readonly List<Product> all;

        internal ProductCollection(List<Product> all) { this.all = all; }

        public Product WithID(string id) { return all.Find(p => p.id == id); }
    }

    public sealed class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }

        public Product purchasedProduct { get; }
    }

    public static class UnityPurchasing
    {
        internal static bool ApprovePurchases;
        internal static readonly List<Product> Confirmed = new List<Product>();

        /// <summary>
        /// Initialisation always succeeds on the next frame and OnInitializeFailed is never called,
        /// unlike Unity IAP, which reports failures such as PurchasingUnavailable or
        /// NoProductsAvailable.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store(listener, new ProductCollection(builder.products));
            Engine.NextFrame.Add(() => listener.OnInitialized(store, store));
        }

        sealed class Store : IStoreController, IExtensionProvider
        {
            readonly IStoreListener listener;

            internal Store(IStoreListener listener, ProductCollection products)
            {
                this.listener = listener;
                this.products = products;
            }

            public ProductCollection products { get; }

            public void InitiatePurchase(string productId)
            {
                Product product = products.WithID(productId);
                Engine.NextFrame.Add(() =>
                {
                    if (product == null) listener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable);
                    else if (!ApprovePurchases) listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    else if (listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Complete) Confirmed.Add(product);
                });
            }

            public void ConfirmPendingPurchase(Product product) { Confirmed.Add(product); }
        }
    }
}
