/*
 * Wraps a billing-plugin purchase and derives a subscription length from its product id, which is
 * read as underscore-separated parts: the second is a count and the third a unit. Quantity and
 * unit are parsed on first read and cached in backing fields, unless a setter has supplied them
 * already. GetEstimatedExpirationDate adds that length to the transaction date.
 */
using Plugin.InAppBilling.Abstractions;
using System;

namespace Syrovio.TFTBackend.InAppPurchaseService.Data
{
    public class BillingPurchase
    {
        public InAppBillingPurchase InAppBillingPurchase { get; set; }
        public ItemType ItemType
        {
            get;
            set;
        }


        /// <summary>
        /// Null until first read or set; the getter then parses and caches it.
        /// </summary>
        private int? subscriptionQuantity;
        private InAppSubscriptionUnitEnum subscriptionUnit;

        public int Credits { get; set; }

        public int AvailableCredits { get; set; }
        public int SubscriptionQuantity
        {
            get
            {
                if(subscriptionQuantity == null || subscriptionQuantity.HasValue == false)
                {
                    string[] mysplit = this.InAppBillingPurchase.ProductId.Split('_');
                    // For "s_1_months" the parts are "s", "1", "months", giving 1; an id with
                    // fewer than two parts throws IndexOutOfRangeException, and a non-numeric
                    // second part makes int.Parse throw FormatException.
                    subscriptionQuantity = int.Parse(mysplit[1]);
                }
                return subscriptionQuantity.Value;
            }

            set
            {
                subscriptionQuantity = value;
            }
            
        }

        /// <summary>
        /// Unit used for subscriptions
        /// </summary>
        public InAppSubscriptionUnitEnum SubscriptionUnit
        {
            get
            {
                // A unit token outside the cases below leaves the field UNDEFINED, so the id is
                // parsed again on the next read; "i_10_credits" stays UNDEFINED.
                if (subscriptionUnit == InAppSubscriptionUnitEnum.UNDEFINED)
                {
                    string[] mysplit = this.InAppBillingPurchase.ProductId.Split('_');
                    switch (mysplit[2])
                    {
                        case "day":
                        case "days":
                            subscriptionUnit = InAppSubscriptionUnitEnum.DAYS;
                            break;
                        case "week":
                        case "weeks":
                            subscriptionUnit = InAppSubscriptionUnitEnum.WEEKS;
                            break;
                        case "month":
                        case "months":
                            subscriptionUnit = InAppSubscriptionUnitEnum.MONTHS;
                            break;
                        case "year":
                        case "years":
                            subscriptionUnit = InAppSubscriptionUnitEnum.YEARS;
                            break;
                    }
                }
                return subscriptionUnit;
            }

            set
            {
                subscriptionUnit = value;
            }
        }

        public DateTime GetEstimatedExpirationDate()
        { 
            // Falls back to the transaction date itself when the unit is UNDEFINED.
            DateTime estimatedExpirationDate = this.InAppBillingPurchase.TransactionDateUtc.AddDays(0);
            switch (SubscriptionUnit)
            {
                case InAppSubscriptionUnitEnum.DAYS:
                    estimatedExpirationDate = this.InAppBillingPurchase.TransactionDateUtc.AddDays(SubscriptionQuantity);
                    break;
                case InAppSubscriptionUnitEnum.WEEKS:
                    // Weeks become days, so "s_2_weeks" adds 14 days.
                    estimatedExpirationDate = this.InAppBillingPurchase.TransactionDateUtc.AddDays(SubscriptionQuantity * 7);
                    break;
                case InAppSubscriptionUnitEnum.MONTHS:
                    // Calendar months and years are added, so the length in days varies with the
                    // start date.
                    estimatedExpirationDate = this.InAppBillingPurchase.TransactionDateUtc.AddMonths(SubscriptionQuantity);
                    break;
                case InAppSubscriptionUnitEnum.YEARS:
                    estimatedExpirationDate = this.InAppBillingPurchase.TransactionDateUtc.AddYears(SubscriptionQuantity);
                    break;
            }
            return estimatedExpirationDate;
        }
    }
}
