namespace Syrovio.TFTBackend.ConfigurationService.DataModel
{
    /// <summary>
    /// The value of one configuration property with its limits, as features read and change it.
    /// </summary>
    public interface IEcgPropertyValue
    {
        ulong IntValue { get; set; }

        ulong IntMinValue { get; }

        ulong IntMaxValue { get; }

        ulong IntOffValue { get; }

        ulong IntDefaultValue { get; }

        bool BoolValue { get; set; }

        ProgrammingValue ProgrammingValue { get; set; }
    }
}
