namespace Syrovio.TFTBackend.InAppPurchaseService.Contracts
{
    /// <summary>
    /// Marks the service that checks a store purchase's signature.
    /// </summary>
    public interface IInAppVerifyPurchaseService
    {
    }
}
