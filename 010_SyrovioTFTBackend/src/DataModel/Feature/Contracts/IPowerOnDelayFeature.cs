namespace Syrovio.TFTBackend.DataModel.Feature.Contracts
{
    /// <summary>
    /// Power-on delay: after switching on, the driver holds HoldOnLevel for HoldOnTime.
    /// </summary>
    public interface IPowerOnDelayFeature : IFeature
    {
        long PowerOnEnabled { get; set; }
        long HoldOnLevel { get; set; }
        long HoldOnLevelMin { get; }
        long HoldOnLevelMax { get; }
        long HoldOnTime { get; set; }
        long HoldOnTimeMin { get; }
        long HoldOnTimeMax { get; }
    }
}
