/*
 * Helpers for lighting groups. They turn raw group bytes into GroupIdType values and group ids
 * into bitmasks with one bit per group. They also pick the command type for an actuator type.
 */
using Syrovio.Bt.Core.Models.Enums;

namespace Syrovio.Bt.Core.Utils
{
    public static class GroupUtils
    {
        public static GroupIdType ToGroupIdType(this byte id)
        {
            // Bytes 0 to 4 and 0xFF are cast straight to GroupIdType, and any other byte, such as
            // 7, becomes Invalid.
            if (id >= 5 && id != 0xFF)
            {
                return GroupIdType.Invalid;
            }
            return (GroupIdType)id;
        }

        public static byte ToBitmask(this GroupIdType groupId)
        {
            if (groupId == GroupIdType.Invalid || groupId == GroupIdType.NoGroup)
            {
                return 0;
            }
            if ((byte)groupId < 5)
            {
                // Group byte n sets bit n - 1, so group 3 gives 1 << 2 = 4. Invalid and NoGroup
                // have already returned 0 above.
                return (byte)(1 << ((byte)groupId - 1));
            }
            if (groupId == GroupIdType.GroupIdAll)
            {
                // Sets bits 0 to 3: 1 + 2 + 4 + 8 = 15 (0x0F), which is all four single-group bits
                // together.
                byte result = 0;
                for (int i = 0; i < 4; i++)
                {
                    result += (byte)(1 << i);
                }
                return result;
            }
            return 0;
        }

        public static CommandsType GetCommandType(ActuatorType type, bool isThereAnyTwBallastInTheSystem = false)
        {
            switch (type)
            {
                case ActuatorType.FluorescentLamps:
                case ActuatorType.SelfContainedEmergencyLighting:
                case ActuatorType.DischargeLamps:
                case ActuatorType.LowVoltageHalogenLamps:
                case ActuatorType.SupplyVoltageControllerForIncandescentLamps:
                case ActuatorType.ConversionFromDigitalToDCVoltage:
                        return CommandsType.Switch;
                case ActuatorType.LedModules:
                        return CommandsType.Dim;
                case ActuatorType.SwitchingFunction:
                        return CommandsType.Switch;
                case ActuatorType.ColourControl:
                        return CommandsType.TunnableWhite;
                case ActuatorType.MultiDeviceTypeControlGear:
                        // Multi-device control gear counts as tunable white only when the caller
                        // reports such a ballast in the system. Otherwise, and for any unlisted
                        // type, commands are Switch.
                        return isThereAnyTwBallastInTheSystem 
                            ? CommandsType.TunnableWhite : CommandsType.Switch;
                case ActuatorType.Unknown:
                default:
                        return CommandsType.Switch;
            }
        }
    }
}
