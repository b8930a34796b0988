// Stand-in for Plugin.InAppBilling.Abstractions.IInAppBillingVerifyPurchase: checks a purchase's signature.
using System.Threading.Tasks;

namespace Plugin.InAppBilling.Abstractions
{
    public interface IInAppBillingVerifyPurchase
    {
        Task<bool> VerifyPurchase(string signedData, string signature, string productId = null, string transactionId = null);
    }
}
