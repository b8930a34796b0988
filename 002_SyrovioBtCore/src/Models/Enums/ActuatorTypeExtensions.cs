namespace Syrovio.Bt.Core.Models.Enums
{
    public static class ActuatorTypeExtensions
    {
        /// <summary>
        /// The commands a DALI gear of this type takes: switching gear on/off only, colour-control gear
        /// colour temperature where the controller has tunable-white gear, all other gear dimming.
        /// </summary>
        public static CommandsType GetCommandType(this ActuatorType actuatorType, bool hasAnyTunableWhiteBallast)
        {
            switch (actuatorType)
            {
                case ActuatorType.SwitchingFunction:
                    return CommandsType.Switch;
                case ActuatorType.ColourControl:
                    return hasAnyTunableWhiteBallast ? CommandsType.TunnableWhite : CommandsType.Dim;
                default:
                    return CommandsType.Dim;
            }
        }
    }
}
