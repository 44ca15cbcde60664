// Stand-in for Unity IAP (UnityEngine.Purchasing), a billing service that is not rebuilt here. It answers
// unpaid: a purchase ends in OnPurchaseFailed and a restore reports false. Only a test's own call to
// UnityPurchasing.AnswerNextPaid makes the next purchase or restore answer paid, once.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { NonConsumable }
    public enum PurchaseProcessingResult { Complete }
    public enum InitializationFailureReason { PurchasingUnavailable }
    public enum PurchaseFailureReason { PaymentDeclined }

    public static class AppleAppStore { public const string Name = "AppleAppStore"; }
    public static class GooglePlay { public const string Name = "GooglePlay"; }

    public interface IGooglePlayConfiguration { void SetPublicKey(string key); }
    public interface IAppleExtensions { void RestoreTransactions(Action<bool> callback); }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>();
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class IDs : IEnumerable
    {
        /// <summary>
        /// Ignores its arguments and enumerates nothing, while Unity IAP's IDs keeps each store's
        /// product id.
        /// </summary>
        public void Add(string id, string store) { }
        public IEnumerator GetEnumerator() { yield break; }
    }

    public class ProductDefinition
    {
        public string id;
    }

    public class Product
    {
        public ProductDefinition definition;
        /// <summary>
        /// Always true here, while in Unity IAP it comes from the store.
        /// </summary>
        public bool availableToPurchase = true;
    }

    public class ProductCollection
    {
        internal readonly List<Product> all = new List<Product>();
        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct;
    }

    public class ConfigurationBuilder : IGooglePlayConfiguration
    {
        internal readonly ProductCollection products = new ProductCollection();

        public static ConfigurationBuilder Instance(StandardPurchasingModule first) => new ConfigurationBuilder();
        public T Configure<T>() => (T)(object)this;
        public void SetPublicKey(string key) { }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            // The type and store IDs are dropped, and only the id is kept.
            products.all.Add(new Product { definition = new ProductDefinition { id = id } });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        static bool paid;

        static UnityPurchasing() { EngineHost.cleared += () => paid = false; }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store { listener = listener, products = builder.products };
            // Answers at once, inside Initialize, while Unity IAP calls OnInitialized later, once
            // the store has replied.
            listener.OnInitialized(store, store);
        }

        // A test's own call: the next purchase or restore answers paid
        public static void AnswerNextPaid() => paid = true;

        internal static bool TakePaid()
        {
            bool answer = paid;
            paid = false;
            return answer;
        }
    }

    class Store : IStoreController, IExtensionProvider, IAppleExtensions
    {
        public IStoreListener listener;
        public ProductCollection products { get; set; }

        public T GetExtension<T>() => (T)(object)this;

        public void InitiatePurchase(Product product) => EngineHost.Later(0, () =>
        {
            if (UnityPurchasing.TakePaid()) listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
            else listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
        });

        public void RestoreTransactions(Action<bool> callback) => EngineHost.Later(0, () => callback(UnityPurchasing.TakePaid()));
    }
}
