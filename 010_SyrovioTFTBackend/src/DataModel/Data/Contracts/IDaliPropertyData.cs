namespace Syrovio.TFTBackend.DataModel.Data.Contracts
{
    /// <summary>
    /// The DALI settings of the device on the reader.
    /// </summary>
    public interface IDaliPropertyData
    {
        long PowerOnLevel { get; set; }
        long SystemFailureLevel { get; set; }
        long MinLevel { get; set; }
        long MaxLevel { get; set; }
        long FadeRate { get; set; }
        long FadeTime { get; set; }
        long DimmingCurve { get; set; }
        bool IsAvailable { get; }
    }
}
