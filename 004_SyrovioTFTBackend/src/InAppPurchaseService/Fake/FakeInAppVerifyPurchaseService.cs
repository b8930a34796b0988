/*
 * Accepts every purchase: VerifyPurchase returns an already completed true task whatever the data,
 * signature or ids, and serves both verification interfaces.
 */
using Syrovio.TFTBackend.InAppPurchaseService.Contracts;
using Plugin.InAppBilling.Abstractions;
using System.Threading.Tasks;

namespace Syrovio.TFTBackend.InAppPurchaseService.Fake
{
    public class FakeInAppVerifyPurchaseService: IInAppVerifyPurchaseService, IInAppBillingVerifyPurchase
    {
        public Task<bool> VerifyPurchase(string signedData, string signature, string productId = null, string transactionId = null)
        {
            return Task.FromResult(true);
        }
    }
}
