namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters
{
    /// <summary>
    /// Property ids of the commands of the extended configuration topic, after its parameters
    /// (<see cref="ConfigurationParameterPropertyIdExtendedPropertyIds"/>).
    /// </summary>
    public static class PcsConfigurationParamIds
    {
        /// <summary>Extended configuration command.</summary>
        public const byte ConfPcsExtConfCmd = 5;

        /// <summary>Extended network command.</summary>
        public const byte ConfPcsExtNwCmd = 6;
    }
}
