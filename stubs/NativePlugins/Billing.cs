// Stand-in for the native billing plugin (VoxelBusters.NativePlugins.Billing): answers unpaid unless a test says otherwise.
using System;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
    public enum eBillingTransactionState { PURCHASED, FAILED, RESTORED, REFUNDED }

    public enum eBillingTransactionVerificationState { NOT_CHECKED, SUCCESS, FAILED }

    public class BillingProduct
    {
        public string Name { get; set; }
        public string ProductIdentifier { get; set; }
        public string Description { get; set; }
        public float Price { get; set; }
        public string LocalizedPrice { get; set; }
        public string CurrencyCode { get; set; }
    }

    public class BillingTransaction
    {
        public string ProductIdentifier { get; set; }
        public DateTime TransactionDateUTC { get; set; }
        public DateTime TransactionDateLocal => TransactionDateUTC.ToLocalTime();
        public string TransactionIdentifier { get; set; }
        public string TransactionReceipt { get; set; }
        public eBillingTransactionState TransactionState { get; set; }
        public eBillingTransactionVerificationState VerificationState { get; set; }
        public string Error { get; set; }
        public string RawPurchaseData { get; set; }
    }

    public static class BillingStandIn
    {
        public static bool AnswerPaid;
    }

    public class Billing
    {
        public static event Action<BillingProduct[], string> DidFinishRequestForBillingProductsEvent;
        public static event Action<BillingTransaction> DidFinishProductPurchaseEvent;
        static int orders;

        static Billing()
        {
            EngineHost.Resetting += () =>
            {
                DidFinishRequestForBillingProductsEvent = null;
                DidFinishProductPurchaseEvent = null;
                BillingStandIn.AnswerPaid = false;
                orders = 0;
            };
        }

        public void RequestForBillingProducts(BillingProduct[] _billingProducts)
        {
            bool none = _billingProducts == null || _billingProducts.Length == 0;
            DidFinishRequestForBillingProductsEvent?.Invoke(none ? null : _billingProducts, none ? "No billing products are set up." : null);
        }

        public bool IsProductPurchased(BillingProduct _product) => false;

        public void BuyProduct(BillingProduct _product)
        {
            bool paid = BillingStandIn.AnswerPaid;
            var t = new BillingTransaction
            {
                ProductIdentifier = _product.ProductIdentifier,
                TransactionDateUTC = DateTime.UtcNow,
                TransactionState = paid ? eBillingTransactionState.PURCHASED : eBillingTransactionState.FAILED,
                VerificationState = paid ? eBillingTransactionVerificationState.SUCCESS : eBillingTransactionVerificationState.FAILED,
                Error = paid ? null : "The purchase was not paid.",
            };
            if (paid)
            {
                t.TransactionIdentifier = "order-" + ++orders;
                t.RawPurchaseData = "{\"orderId\":\"" + t.TransactionIdentifier + "\",\"productId\":\"" + t.ProductIdentifier + "\"}";
                t.TransactionReceipt = t.RawPurchaseData;
            }
            // The store answers later, as a real one does: on the next frame.
            new GameObject("BillingAnswer").AddComponent<BillingAnswer>().transaction = t;
        }

        internal static void Finish(BillingTransaction t) => DidFinishProductPurchaseEvent?.Invoke(t);
    }

    internal class BillingAnswer : MonoBehaviour
    {
        internal BillingTransaction transaction;

        void Update()
        {
            Destroy(gameObject);
            Billing.Finish(transaction);
        }
    }
}
