namespace Syrovio.TFTBackend.DataModel.Feature.Contracts
{
    public interface IOperatingCurrentFeature : IFeature
    {
        OperatingCurrentMode OperatingCurrentMode { get; set; }
        long OperatingCurrent { get; set; }
    }
    public enum OperatingCurrentMode {
        FixedCurrent,
        LEDSet2
    }
}
