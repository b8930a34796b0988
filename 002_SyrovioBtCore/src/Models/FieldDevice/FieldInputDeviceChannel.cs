/*
 * Describes one input channel of a field device by controller, device, address and input type,
 * with a list of configuration entries that has no initializer and stays null until assigned.
 */
using Syrovio.Bt.Core.Contracts.Devices;
using System.Collections.Generic;
using Syrovio.Bt.Core.Models.Enums;

namespace Syrovio.Bt.Core.Models.FieldDevice
{
    public class FieldInputDeviceChannel : IFieldChannelDevice
    {
        public int ControllerId { get; set; }
        public int DeviceId { get; set; }
        public FieldDeviceType DeviceType { get; set; }

        public byte Address { get; set; }
        public InputChannelType ChannelType { get; set; }
        public IList<ChannelConfiguration> ConfigurationsList { get; set; }
    }
}
