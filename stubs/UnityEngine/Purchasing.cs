// Stand-in for Unity's in-app purchasing store (UnityEngine.Purchasing). The store answers every
// purchase unpaid; only a test's own call to ApproveNextPurchaseForTest makes the next one pay.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }
    public enum PurchaseFailureReason { PaymentDeclined, ProductUnavailable }
    public enum PurchaseProcessingResult { Complete, Pending }

    public class Product
    {
        public string id { get; internal set; }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public interface IStoreController
    {
        void InitiatePurchase(string productId);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public class ConfigurationBuilder
    {
        internal readonly Dictionary<string, ProductType> products = new Dictionary<string, ProductType>();
        public ConfigurationBuilder AddProduct(string id, ProductType type) { products[id] = type; return this; }
    }

    public static class UnityPurchasing
    {
        static bool approveNext;

        /// <summary>For tests only: the next purchase is paid.</summary>
        public static void ApproveNextPurchaseForTest() { approveNext = true; }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store { listener = listener, products = builder.products };
            Engine.Post(() => listener.OnInitialized(store));
        }

        class Store : IStoreController
        {
            internal IStoreListener listener;
            internal Dictionary<string, ProductType> products;

            public void InitiatePurchase(string productId)
            {
                Console.WriteLine("store: purchase " + productId);
                var product = new Product { id = productId };
                bool paid = approveNext && products.ContainsKey(productId);
                approveNext = false;
                Engine.Post(() =>
                {
                    Console.WriteLine("store: " + productId + (paid ? " paid" : " not paid"));
                    if (paid) listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                    else listener.OnPurchaseFailed(product, products.ContainsKey(productId) ? PurchaseFailureReason.PaymentDeclined : PurchaseFailureReason.ProductUnavailable);
                });
            }
        }
    }
}
