// Stand-in for Unity IAP (the app store, not rebuilt; answers unpaid): store set-up, products, purchases
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

[assembly: InternalsVisibleTo("Tests")]

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete }
    public enum PurchaseFailureReason { PaymentDeclined }
    public enum InitializationFailureReason { }

    public class GooglePlay { public const string Name = "GooglePlay"; }
    public class AppleAppStore { public const string Name = "AppleAppStore"; }
    public class AmazonApps { public const string Name = "AmazonAppStore"; }
    public class MacAppStore { public const string Name = "MacAppStore"; }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>();
    }

    public interface IGooglePlayStoreExtensions
    {
        Dictionary<string, string> GetProductJSONDictionary();
    }

    public interface IAppleExtensions
    {
        void RestoreTransactions(Action<bool> callback);
        Dictionary<string, string> GetIntroductoryPriceDictionary();
    }

    public class StandardPurchasingModule
    {
        private StandardPurchasingModule() { }

        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

        private ConfigurationBuilder() { }

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            definitions.Add(new ProductDefinition(id, id, type));
            return this;
        }
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }

        public string id { get; }
        public string storeSpecificId { get; }
        public ProductType type { get; }
    }

    // No price list here: every price is empty.
    public class ProductMetadata
    {
        public string localizedPriceString { get; } = "";
        public decimal localizedPrice { get; }
        public string isoCurrencyCode { get; } = "";
    }

    public class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
        }

        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; } = new ProductMetadata();
        /// <summary>
        /// Always true here; Unity IAP reports false for products the store did not return.
        /// </summary>
        public bool availableToPurchase => true;
        public string receipt => UnityPurchasing.ReceiptOf(definition);
        public bool hasReceipt => !string.IsNullOrEmpty(receipt);
    }

    public class ProductCollection
    {
        internal ProductCollection(Product[] all)
        {
            this.all = all;
        }

        public Product[] all { get; }

        public Product WithID(string id)
        {
            return all.FirstOrDefault(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; }
    }

    public static class UnityPurchasing
    {
        private class Purchase
        {
            public string transactionID;
            public DateTime time;
        }

        // Set only by a test's own code: while true, purchases are paid.
        internal static bool ApprovePurchases;

        private static readonly Dictionary<string, Purchase> owned = new Dictionary<string, Purchase>();
        private static int transactions;

        // The store account outlives the app: a restart keeps what was bought.
        static UnityPurchasing()
        {
            PlayerLoop.Resetting += () => ApprovePurchases = false;
        }

        /// <summary>
        /// Initialisation always succeeds on the next frame; Unity IAP calls OnInitializeFailed
        /// when the store cannot be reached.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store(listener, builder.definitions.Select(d => new Product(d)).ToArray());
            PlayerLoop.Schedule(() => listener.OnInitialized(store, store));
        }

        internal static void ClearReceipts()
        {
            owned.Clear();
        }

        internal static void Buy(ProductDefinition definition)
        {
            owned[definition.storeSpecificId] = new Purchase { transactionID = "GPA." + (++transactions).ToString("D4"), time = DateTime.UtcNow };
        }

        internal static string ReceiptOf(ProductDefinition definition)
        {
            if (!owned.TryGetValue(definition.storeSpecificId, out var purchase))
            {
                return null;
            }
            var developerPayload = JsonConvert.SerializeObject(new { is_free_trial = false, has_introductory_price_trial = false });
            var purchaseJson = new Dictionary<string, object>
            {
                { "purchaseTime", new DateTimeOffset(purchase.time).ToUnixTimeMilliseconds() },
                { "developerPayload", developerPayload }
            };
            // Every subscription here runs one month from purchase and renews; the store reports
            // the product's own period.
            if (definition.type == ProductType.Subscription)
            {
                purchaseJson["expiryTime"] = new DateTimeOffset(purchase.time.AddMonths(1)).ToUnixTimeMilliseconds();
                purchaseJson["autoRenewing"] = true;
            }
            var json = JsonConvert.SerializeObject(purchaseJson);
            // The signature is a SHA-256 hash of the JSON, where Google Play signs the receipt
            // with the app's key.
            var signature = Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(json)));
            var payload = JsonConvert.SerializeObject(new { json, signature });
            return JsonConvert.SerializeObject(new { Store = GooglePlay.Name, TransactionID = purchase.transactionID, Payload = payload });
        }
    }

    internal class Store : IStoreController, IExtensionProvider, IGooglePlayStoreExtensions, IAppleExtensions
    {
        private readonly IStoreListener listener;

        public Store(IStoreListener listener, Product[] products)
        {
            this.listener = listener;
            this.products = new ProductCollection(products);
        }

        public ProductCollection products { get; }

        public void InitiatePurchase(Product product)
        {
            bool paid = UnityPurchasing.ApprovePurchases;
            PlayerLoop.Schedule(() =>
            {
                if (!paid)
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                UnityPurchasing.Buy(product.definition);
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            });
        }

        public T GetExtension<T>()
        {
            return (T)(object)this;
        }

        // The store knows no product details or introductory offers.
        public Dictionary<string, string> GetProductJSONDictionary()
        {
            return new Dictionary<string, string>();
        }

        public Dictionary<string, string> GetIntroductoryPriceDictionary()
        {
            return new Dictionary<string, string>();
        }

        // Nothing to restore: the restore succeeds with no purchases.
        public void RestoreTransactions(Action<bool> callback)
        {
            PlayerLoop.Schedule(() => callback(true));
        }
    }
}
