/*
 * The time unit of a subscription period, with UNDEFINED for none.
 */
namespace Syrovio.TFTBackend.InAppPurchaseService.Data
{
    public enum InAppSubscriptionUnitEnum
    {
        UNDEFINED,
        DAYS,
        WEEKS,
        MONTHS,
        YEARS
    }
}
