/*
 * Exposes a settable operating current with read-only physical lower and upper levels.
 */
namespace Syrovio.TFTBackend.DataModel.Data.Contracts
{
    public interface IOperatingCurrentData
    {
        long OperatingCurrent { get; set; }
        long PhysicalMinLevel { get; }
        long PhysicalMaxLevel { get; }
    }
}
