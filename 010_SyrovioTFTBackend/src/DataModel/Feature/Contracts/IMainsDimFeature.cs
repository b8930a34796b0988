/*
 * Describes mains dimming as a mains voltage plus a start point and a stop point, each a voltage
 * paired with a level.
 */
namespace Syrovio.TFTBackend.DataModel.Feature.Contracts
{
    public interface IMainsDimFeature : IFeature
    {
        long MainsVoltage { get; set; }
        long StartVoltage { get; set; }
        long StartLevel { get; set; }
        long StopVoltage { get; set; }
        long StopLevel { get; set; }
    }
}
