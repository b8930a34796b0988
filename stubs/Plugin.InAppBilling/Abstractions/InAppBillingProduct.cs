// Stand-in for Plugin.InAppBilling.Abstractions.InAppBillingProduct: a product the store offers.
namespace Plugin.InAppBilling.Abstractions
{
    public class InAppBillingProduct
    {
        public string ProductId { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string LocalizedPrice { get; set; }

        public string CurrencyCode { get; set; }
    }
}
