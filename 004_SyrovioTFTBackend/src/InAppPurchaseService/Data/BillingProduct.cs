/*
 * Pairs a billing plugin product with the item type it was fetched under.
 */
using Plugin.InAppBilling.Abstractions;

namespace Syrovio.TFTBackend.InAppPurchaseService.Data
{
    public class BillingProduct
    {
        public InAppBillingProduct InAppBillingProduct { get; set; }
        public ItemType ItemType { get; set; }
    }
}
