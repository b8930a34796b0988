// Stand-in for Plugin.InAppBilling.Abstractions.InAppBillingPurchase: a purchase the store reports.
using System;

namespace Plugin.InAppBilling.Abstractions
{
    public class InAppBillingPurchase
    {
        public string Id { get; set; }

        public string ProductId { get; set; }

        public DateTime TransactionDateUtc { get; set; }

        public bool AutoRenewing { get; set; }

        public string PurchaseToken { get; set; }

        public PurchaseState State { get; set; }

        public ConsumptionState ConsumptionState { get; set; }
    }

    public enum ItemType
    {
        InAppPurchase,
        Subscription
    }

    /// <summary>
    /// This stub has only three states; the library's PurchaseState has more, such as Canceled and
    /// Refunded.
    /// </summary>
    public enum PurchaseState
    {
        Unknown,
        Purchased,
        Restored
    }

    public enum ConsumptionState
    {
        NoYetConsumed,
        Consumed
    }
}
