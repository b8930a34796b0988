/*
 * Lock levels with explicit values: None 0, Service 1 and Master 2.
 */
namespace Syrovio.TFTBackend.DataModel.Feature.Contracts
{
    public enum ProtectionLock
    {
        None = 0,
        Service = 1,
        Master = 2
    }
}
