/*
 * Stands in for the billing service with fixed products and purchases built in memory. The
 * constructor blocks on RestorePurchasesAsync to fill the purchase lists, while the product lists
 * stay null until RefreshProductsAsync runs. The active-purchase queries filter those lists by
 * state and consumption, and subscriptions also by an expiry derived from the product id;
 * CanConsumePurchaseAsync and ConsumePurchaseAsync build on these queries. Making or consuming a
 * purchase here changes none of the stored lists.
 */
using Syrovio.TFTBackend.InAppPurchaseService.Contracts;
using Syrovio.TFTBackend.InAppPurchaseService.Data;
using Plugin.InAppBilling.Abstractions;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Syrovio.TFTBackend.InAppPurchaseService.Fake
{
    public class FakeInAppPurchaseService : IInAppPurchaseService
    {
        private const string _payload = "SYROVIO_T4TField";
        private readonly IInAppBillingVerifyPurchase _verifyPurchase;
        /// <summary>
        /// These two stay null until RefreshProductsAsync runs, so the product getters return null
        /// before that.
        /// </summary>
        private IEnumerable<BillingProduct> availableSubscriptions;
        private IEnumerable<BillingProduct> availableInApps;
        /// <summary>
        /// Filled by RestorePurchasesAsync, which the constructor waits on synchronously.
        /// </summary>
        private IEnumerable<BillingPurchase> allPurchasedSubscriptions;
        private IEnumerable<BillingPurchase> allPurchasedInApps;

        public IEnumerable<BillingProduct> GetAvailableSubscriptions()
        {
            return availableSubscriptions;
        }

        public IEnumerable<BillingProduct> GetAvailableInApps()
        {
            return availableInApps;
        }

        /// <summary>
        /// If user has subscription packages in one or more items (days, weeks, months or years). Those are sum 
        /// up.
        /// </summary>
        /// <returns>Sum of the active subscription packages</returns>
        public IEnumerable<BillingPurchase> GetActivePurchasedSubscriptions()
        {
            List<BillingPurchase> active = new List<BillingPurchase>();

            foreach(BillingPurchase p in allPurchasedSubscriptions)
            {
                // Only purchased or restored subscriptions that are not consumed count; the first
                // fake purchase is consumed and is dropped here.
                if (p.InAppBillingPurchase.State == PurchaseState.Purchased || p.InAppBillingPurchase.State == PurchaseState.Restored)
                {
                    if (p.InAppBillingPurchase.ConsumptionState != ConsumptionState.Consumed)
                    {
                        string[] mysplit = p.InAppBillingPurchase.ProductId.Split('_');
                        System.DateTime estimatedExpirationDate = p.InAppBillingPurchase.TransactionDateUtc.AddDays(0);
                        // Only plural unit tokens are matched; any other token keeps the
                        // transaction date, so such a purchase counts as active only if that date
                        // is not before now.
                        switch (mysplit[2])
                        {
                            case "days":
                                // Day and week counts are parsed as double, month and year counts
                                // as int; a non-numeric count throws FormatException.
                                estimatedExpirationDate = p.InAppBillingPurchase.TransactionDateUtc.AddDays(double.Parse(mysplit[1]));
                                break;
                            case "weeks":
                                estimatedExpirationDate = p.InAppBillingPurchase.TransactionDateUtc.AddDays(double.Parse(mysplit[1]) * 7);
                                break;
                            case "months":
                                estimatedExpirationDate = p.InAppBillingPurchase.TransactionDateUtc.AddMonths(int.Parse(mysplit[1]));
                                break;
                            case "years":
                                estimatedExpirationDate = p.InAppBillingPurchase.TransactionDateUtc.AddYears(int.Parse(mysplit[1]));
                                break;
                        }

                        // Worked case: "s_1_months" bought 20 days ago expires about 10 days from
                        // now and passes; "s_1_weeks" from 100 days ago expired 93 days ago.
                        if(estimatedExpirationDate >= System.DateTime.UtcNow)
                        { 
                            active.Add(p);
                        }
                    }
                }
            }
            return active;
        }
        
        /// <summary>
        /// If user has in app purchases in one or more items. Those are sum up.
        /// </summary>
        /// <returns>Sum of the in app purchases</returns>
        public IEnumerable<BillingPurchase> GetActivePurchasedInApps()
        {
            // With the fake data allPurchasedInApps is empty, since GetPurchasesAsync adds nothing
            // for InAppPurchase, so this returns an empty list.
            List<BillingPurchase> active = new List<BillingPurchase>();

            foreach (BillingPurchase p in allPurchasedInApps)
            {
                if (p.InAppBillingPurchase.State == PurchaseState.Purchased || p.InAppBillingPurchase.State == PurchaseState.Restored)
                {
                    if (p.InAppBillingPurchase.ConsumptionState != ConsumptionState.Consumed)
                    { 
                        active.Add(p);
                    }
                }
            }
            return active;
        }

        public FakeInAppPurchaseService(IInAppBillingVerifyPurchase verifyPurchase)
        {
            _verifyPurchase = verifyPurchase;
            // Wait blocks the constructing thread; here it returns at once, because every awaited
            // task in the chain is already completed.
            RestorePurchasesAsync().Wait();
        }

        public async Task RefreshProductsAsync()
        {
            // GetProductsAsync ignores product ids, so each call gets the full fixed list for its
            // type.
            availableSubscriptions = await GetProductsAsync(ItemType.Subscription);
            availableInApps = await GetProductsAsync(ItemType.InAppPurchase);
        }

        public async Task RestorePurchasesAsync()
        {
            allPurchasedSubscriptions = await GetPurchasesAsync(ItemType.Subscription);
            allPurchasedInApps = await GetPurchasesAsync(ItemType.InAppPurchase);
        }

        /// <summary>
        /// For testing only this method just returns success
        /// </summary>
        public async Task<bool> MakePurchaseAsync(string productId, ItemType itemType)
        {
            // Reports success without adding a purchase, so the active-purchase queries are
            // unaffected.
            return await Task.FromResult(true);
        }

        /// <summary>
        /// This method returns some fake purchase items
        /// </summary>
        public async Task<IEnumerable<BillingProduct>> GetProductsAsync(ItemType itemType, params string[] productIds)
        {
            List<BillingProduct> products = new List<BillingProduct>();
            // Any type other than Subscription gets the single credits product.
            if (itemType == ItemType.Subscription)
            {
                // Ids follow the prefix_count_unit form that the expiry parsing expects;
                // "s_1_weeks" means one week.
                products.Add(new BillingProduct
                {
                    InAppBillingProduct = new InAppBillingProduct
                    {
                        ProductId = "s_1_weeks",
                        Name = "Unlimited Programmings",
                        Description = "Weekly Subscription",
                        LocalizedPrice = "14,99 €",
                        CurrencyCode = "EUR"
                    },
                    ItemType = itemType
                });

                products.Add(new BillingProduct
                {
                    InAppBillingProduct = new InAppBillingProduct
                    {
                        ProductId = "s_1_months",
                        Name = "Unlimited Programmings",
                        Description = "Monthly Subscription",
                        LocalizedPrice = "24,99 €",
                        CurrencyCode = "EUR"
                    },
                    ItemType = itemType
                });
            }
            else
            {
                products.Add(new BillingProduct
                {
                    InAppBillingProduct = new InAppBillingProduct
                    {
                        ProductId = "i_10_credits",
                        Name = "10 Programmings",
                        Description = "One time payment",
                        LocalizedPrice = "4,99 €",
                        CurrencyCode = "EUR"
                    },
                    ItemType = itemType
                });
            }

            return await Task.FromResult(products);
        }

        /// <summary>
        /// This method returns some fake purchases
        /// </summary>
        public async Task<IEnumerable<BillingPurchase>> GetPurchasesAsync(ItemType itemType)
        {
            List<BillingPurchase> purchases = new List<BillingPurchase>();
            // Types other than Subscription get an empty list.
            if (itemType == ItemType.Subscription)
            {
                purchases.Add(new BillingPurchase
                {
                    InAppBillingPurchase = new InAppBillingPurchase
                    {
                        Id = "1",
                        ProductId = "s_1_weeks",
                        TransactionDateUtc = System.DateTime.Now.AddDays(-100),
                        AutoRenewing = true,
                        PurchaseToken = "1",
                        State = PurchaseState.Purchased,
                        ConsumptionState = ConsumptionState.Consumed
                    },
                    ItemType = itemType
                });

                // Dated 20 days back with a one-month length, which is at least 28 days, so this
                // purchase is active whenever it is checked.
                purchases.Add(new BillingPurchase
                {
                    InAppBillingPurchase = new InAppBillingPurchase
                    {
                        Id = "2",
                        ProductId = "s_1_months",
                        TransactionDateUtc = System.DateTime.Now.AddDays(-20),
                        AutoRenewing = true,
                        PurchaseToken = "2",
                        State = PurchaseState.Purchased,
                        ConsumptionState = ConsumptionState.NoYetConsumed
                    },
                    ItemType = itemType
                });
            }
            return await Task.FromResult(purchases);
        }

        /// <summary>
        /// This method of the In App Purchase Service consumes the purchase.
        /// </summary>
        /// <returns>consumed purchase or null</returns>
        public async Task<BillingPurchase> ConsumePurchaseAsync()
        {
            // If there's an active valid subscription, no increase credits
            if (GetActivePurchasedSubscriptions().Count() > 0)
            {
                // Every branch returns null and nothing is marked consumed, so callers get null in
                // all cases.
                return await Task.FromResult((BillingPurchase)null);
            }

            if (GetActivePurchasedInApps().Count() > 0)
            {
                return await Task.FromResult((BillingPurchase)null);
            }

            return await Task.FromResult((BillingPurchase)null);
        }

        /// <summary>
        /// This method of the In App Purchase Service checks if there is something to consume.
        /// </summary>
        /// <returns>true or false</returns>
        public async Task<bool> CanConsumePurchaseAsync()
        {
            // If there's an active valid subscription, no credits needed
            if (GetActivePurchasedSubscriptions().Count() > 0)
            {
                // With the fake data the one-month subscription is active, so this branch returns
                // true.
                return await Task.FromResult(true);
            }

            // There is no valid subscription. But a to be consumed purchase?
            if (GetActivePurchasedInApps().Count() > 0)
            {
                // Search a purchase that is not yet consumed
                foreach (var p in GetActivePurchasedInApps())
                {
                    // Only NoYetConsumed is accepted here; consumed purchases were already
                    // filtered out by GetActivePurchasedInApps.
                    if (p.InAppBillingPurchase.ConsumptionState == ConsumptionState.NoYetConsumed)
                    {
                        return await Task.FromResult(true);
                    }
                }
            }

            // Reached only with no active subscription and no active in-app purchase waiting to be
            // consumed.
            return await Task.FromResult(false);
        }
    }
}
