namespace Syrovio.TFTBackend.DataModel.Feature.Contracts
{
    /// <summary>
    /// How AstroDIM places its dimming: from fixed times, or from sunset and sunrise at the device's place.
    /// </summary>
    public enum AstroDimMode
    {
        TimeBased,
        AstroBased,
        AnyTime,
        AstroDimBasedTime,
        DawnToDawn,
        FixedTurnOnTimes,
        SunTimeBased
    }
}
