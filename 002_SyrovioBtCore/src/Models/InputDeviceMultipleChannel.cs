/*
 * Data holders for an input device with several channels: the device record owns a list of
 * InputChannel entries, each carrying its own address, type and position.
 */
using System.Collections.Generic;
using Syrovio.Bt.Core.Models.Enums;

namespace Syrovio.Bt.Core.Models
{
    public class InputDeviceMultipleChannel
    {
        public byte ControllerId { get; set; }

        public byte DeviceId { get; set; }

        public FieldDeviceType DeviceType { get; set; }
        public InputDeviceType FuncType { get; set; }
        public List<InputChannel> ChannelList { get; set; }

        public InputDeviceMultipleChannel()
        {
            // Starts empty so callers can add channels without a null check.
            ChannelList = new List<InputChannel>();
        }
    }

    public class InputChannel
    {
        public byte DeviceId { get; set; }
        public byte ChannelAddress { get; set; }
        public FieldDeviceType ChannelType { get; set; }
        public InputChannelType FuncType { get; set; }
        public byte ChannelPos { get; set; }
    }
}
