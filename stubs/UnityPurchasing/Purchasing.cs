// Stand-in for Unity IAP (UnityEngine.Purchasing): a store with no network that answers unpaid; only StoreStandIn.TestStore lets a purchase succeed.
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// The NonConsumable product type is not declared, so game code can only register consumables
    /// and subscriptions.
    /// </summary>
    public enum ProductType { Consumable = 0, Subscription = 2 }
    public enum InitializationFailureReason { NoProductsAvailable = 1 }
    public enum PurchaseFailureReason { ProductUnavailable = 2, PaymentDeclined = 5 }
    public enum PurchaseProcessingResult { Complete = 0, Pending = 1 }
    public enum Result { True = 0, False = 1, Unsupported = 2 }
    public class AppleAppStore { public const string Name = "AppleAppStore"; }
    public class GooglePlay { public const string Name = "GooglePlay"; }
    public class AmazonApps { public const string Name = "AmazonApps"; }
    public class MacAppStore { public const string Name = "MacAppStore"; }
    public interface IPurchasingModule { }
    public interface IStoreConfiguration { }
    public interface IStoreExtension { }

    public interface IAppleConfiguration : IStoreConfiguration
    {
        string appReceipt { get; }
    }

    public interface IAppleExtensions : IStoreExtension
    {
        Dictionary<string, string> GetIntroductoryPriceDictionary();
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
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() { return instance; }
    }

    /// <summary>Store-specific ids of one product, keyed by store name.</summary>
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        internal readonly Dictionary<string, string> byStore = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (string store in stores)
            {
                byStore[store] = id;
            }
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return byStore.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();
        /// <summary>
        /// Both module arguments are ignored and a new empty builder is returned, whereas Unity IAP
        /// builds its store setup from the modules passed in.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

        /// <summary>The stand-in store is Google Play, so a product's store id is its GooglePlay id.</summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            string storeId;
            if (storeIDs == null || !storeIDs.byStore.TryGetValue(GooglePlay.Name, out storeId))
            {
                storeId = id;
            }
            definitions.RemoveAll(d => d.id == id);
            definitions.Add(new ProductDefinition { id = id, storeSpecificId = storeId, type = type });
            return this;
        }

        /// <summary>There is no Apple store here: the app receipt is empty.</summary>
        public T Configure<T>() where T : IStoreConfiguration
        {
            return (T)(object)new StandInStore(null, new Product[0]);
        }
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public string storeSpecificId { get; internal set; }
        public ProductType type { get; internal set; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
        public string isoCurrencyCode { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        /// <summary>
        /// This is always true here, whatever the product. In Unity IAP it comes from the store's
        /// answer and is false for products the store does not offer.
        /// </summary>
        public bool availableToPurchase { get { return true; } }
        public string receipt { get; internal set; }
        public bool hasReceipt { get { return receipt != null; } }
    }

    public class ProductCollection
    {
        internal ProductCollection(Product[] all) { this.all = all; }
        public Product[] all { get; private set; }
        public Product WithID(string id) { return Array.Find(all, p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
        public Product purchasedProduct { get; private set; }
    }

    public static class UnityPurchasing
    {
        /// <summary>Answers at once: products come from the builder, prices only from TestStore.SetPrice.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (builder.definitions.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            Product[] products = builder.definitions.ConvertAll(d => new Product { definition = d, metadata = StoreStandIn.TestStore.PriceOf(d.id) }).ToArray();
            StandInStore store = new StandInStore(listener, products);
            listener.OnInitialized(store, store);
        }
    }

    /// <summary>The store controller and its extensions: every purchase is declined unless TestStore paid for it.</summary>
    internal class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions, IAppleConfiguration
    {
        private readonly IStoreListener listener;

        internal StandInStore(IStoreListener listener, Product[] products)
        {
            this.listener = listener;
            this.products = new ProductCollection(products);
        }

        public ProductCollection products { get; private set; }
        public string appReceipt { get { return ""; } }
        public T GetExtension<T>() where T : IStoreExtension { return this is T ? (T)(object)this : default(T); }
        /// <summary>
        /// This is always an empty dictionary, whereas the App Store extension fills it with the
        /// introductory price details of subscription products.
        /// </summary>
        public Dictionary<string, string> GetIntroductoryPriceDictionary() { return new Dictionary<string, string>(); }

        /// <summary>No store can be reached, so nothing is restored.</summary>
        public void RestoreTransactions(Action<bool> callback) { callback(false); }

        public void InitiatePurchase(Product product)
        {
            if (product == null || Array.IndexOf(products.all, product) < 0)
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                return;
            }
            string receipt = StoreStandIn.TestStore.TakePaidReceipt(product.definition.id);
            if (receipt == null)
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            product.receipt = receipt;
            // The result of ProcessPurchase is dropped, so a Pending answer leaves nothing open.
            // Unity IAP keeps a pending transaction until ConfirmPendingPurchase, and it calls
            // ProcessPurchase only after the store answers, not inside InitiatePurchase.
            listener.ProcessPurchase(new PurchaseEventArgs(product));
        }
    }

    /// <summary>Decodes JSON to Dictionary&lt;string, object&gt;, List&lt;object&gt;, long, double, string, bool or null.</summary>
    public static class MiniJson
    {
        public static object JsonDecode(string json) { return MiniJSON.Json.Deserialize(json); }
    }

    /// <summary>From a Google Play purchase: the receipt carries no billing period, so what depends on it is unknown.</summary>
    public class SubscriptionInfo
    {
        private readonly JObject purchase;
        internal SubscriptionInfo(JObject purchase) { this.purchase = purchase; }
        public string getProductId() { return (string)purchase["productId"]; }
        public DateTime getPurchaseDate() { return DateTimeOffset.FromUnixTimeMilliseconds((long?)purchase["purchaseTime"] ?? 0).UtcDateTime; }
        public Result isSubscribed() { return ((int?)purchase["purchaseState"] ?? 0) == 0 ? Result.True : Result.False; }
        public Result isAutoRenewing() { return purchase["autoRenewing"] == null ? Result.Unsupported : ((bool)purchase["autoRenewing"] ? Result.True : Result.False); }
        /// <summary>
        /// The expiry is fixed at the latest date and the remaining time at the longest span. Unity
        /// IAP works both out from the purchase date and the subscription period.
        /// </summary>
        public DateTime getExpireDate() { return DateTime.MaxValue; }
        public TimeSpan getRemainingTime() { return TimeSpan.MaxValue; }
        public Result isExpired() { return Result.Unsupported; }
        public Result isCancelled() { return Result.Unsupported; }
        public Result isFreeTrial() { return Result.Unsupported; }
        public Result isIntroductoryPricePeriod() { return Result.Unsupported; }
        public string getIntroductoryPrice() { return "not available"; }
        public TimeSpan getIntroductoryPricePeriod() { return TimeSpan.Zero; }
        public long getIntroductoryPricePeriodCycles() { return 0; }
    }

    public class SubscriptionManager
    {
        private readonly Product product;
        /// <summary>
        /// intro_json is not read. Unity IAP uses it for a subscription's introductory price
        /// details.
        /// </summary>
        public SubscriptionManager(Product product, string intro_json) { this.product = product; }

        /// <summary>Reads the Google Play purchase json inside the product's receipt.</summary>
        public SubscriptionInfo getSubscriptionInfo()
        {
            JObject payload = JObject.Parse((string)JObject.Parse(product.receipt)["Payload"]);
            return new SubscriptionInfo(JObject.Parse((string)payload["json"]));
        }
    }
}

namespace StoreStandIn
{
    using Newtonsoft.Json;
    using UnityEngine.Purchasing;

    /// <summary>Test-only switches of the Unity IAP stand-in. Game code never calls these.</summary>
    public static class TestStore
    {
        private static readonly Dictionary<string, string> paid = new Dictionary<string, string>();
        private static readonly Dictionary<string, ProductMetadata> prices = new Dictionary<string, ProductMetadata>();

        /// <summary>The next purchase of productId (the general id) succeeds and carries this receipt.</summary>
        public static void SucceedNextPurchase(string productId, string receipt) { paid[productId] = receipt; }

        /// <summary>Price shown for productId by stores initialised after this call (else empty strings).</summary>
        public static void SetPrice(string productId, string localizedPriceString, string isoCurrencyCode)
        {
            prices[productId] = new ProductMetadata { localizedPriceString = localizedPriceString, isoCurrencyCode = isoCurrencyCode };
        }

        /// <summary>Wraps a Google Play purchase json and its base64 signature the way Unity IAP delivers receipts.</summary>
        public static string GooglePlayReceipt(string json, string signature)
        {
            string payload = new JObject { ["json"] = json, ["signature"] = signature }.ToString(Formatting.None);
            return new JObject { ["Store"] = GooglePlay.Name, ["TransactionID"] = JObject.Parse(json)["orderId"], ["Payload"] = payload }.ToString(Formatting.None);
        }

        public static void Reset()
        {
            paid.Clear();
            prices.Clear();
        }

        internal static string TakePaidReceipt(string productId)
        {
            string receipt;
            return paid.Remove(productId, out receipt) ? receipt : null;
        }

        internal static ProductMetadata PriceOf(string productId)
        {
            ProductMetadata price;
            return prices.TryGetValue(productId, out price) ? price : new ProductMetadata { localizedPriceString = "", isoCurrencyCode = "" };
        }
    }
}
