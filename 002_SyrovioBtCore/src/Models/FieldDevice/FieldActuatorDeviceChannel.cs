/*
 * Describes one actuator channel of a field device by controller id, device id, address, actuator
 * type and group, with IsNew starting true.
 */
using Syrovio.Bt.Core.Contracts.Devices;
using Syrovio.Bt.Core.Models.Enums;
using Syrovio.Bt.Core.Utils;

namespace Syrovio.Bt.Core.Models.FieldDevice
{
    public class FieldActuatorDeviceChannel : IFieldChannelDevice
    {
        public int ControllerId { get; set; }
        public int DeviceId { get; set; }
        public FieldDeviceType DeviceType { get; set; }

        public byte Address { get; set; }
        public ActuatorType ChannelType { get; set; }
        public byte Group { get; set; }

        public bool IsNew { get; set; } = true;

        /// <summary>
        /// Computed on every read from ChannelType through GroupUtils.GetCommandType with true;
        /// nothing is stored.
        /// </summary>
        public CommandsType CommandTypeSupported => GroupUtils.GetCommandType(ChannelType, true);
    }
}
