/*
 * Subscriptions and in-app items each have a product list and an active-purchases list, and these
 * are read synchronously. Refreshing products, restoring purchases, buying, querying and consuming
 * run asynchronously. A purchase reports success as a bool. Product queries take an ItemType and
 * any number of product ids.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.InAppBilling.Abstractions;
using Syrovio.TFTBackend.InAppPurchaseService.Data;

namespace Syrovio.TFTBackend.InAppPurchaseService.Contracts
{
    /// <summary>
    /// The store's products and the user's purchases of them.
    /// </summary>
    public interface IInAppPurchaseService
    {
        IEnumerable<BillingProduct> GetAvailableSubscriptions();
        IEnumerable<BillingProduct> GetAvailableInApps();
        IEnumerable<BillingPurchase> GetActivePurchasedSubscriptions();
        IEnumerable<BillingPurchase> GetActivePurchasedInApps();
        Task RefreshProductsAsync();
        Task RestorePurchasesAsync();
        Task<bool> MakePurchaseAsync(string productId, ItemType itemType);
        Task<IEnumerable<BillingProduct>> GetProductsAsync(ItemType itemType, params string[] productIds);
        Task<IEnumerable<BillingPurchase>> GetPurchasesAsync(ItemType itemType);
        Task<BillingPurchase> ConsumePurchaseAsync();
        Task<bool> CanConsumePurchaseAsync();
    }
}
