/*
 * Models one input-device channel; its display name is derived from FuncType and DeviceId.
 */
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Models.Enums;
using Syrovio.Bt.Core.Resources;

namespace Syrovio.Bt.Core.Models
{
    public class InputDeviceChannel : IInputDevice
    {
        public FieldDeviceType DeviceType { get; set; }
        public byte DeviceId { get; set; }

        public InputChannelType FuncType { get; set; }

        public byte ChannelAddress { get; set; }

        public string Name
        {
            get
            {
                // Push-button inputs get the coupler label plus the device id; other types get the
                // unknown-type text, or an empty string if that resource is null.
                if (FuncType == InputChannelType.ButtonSwitchInput)
                    return $"{AppResources.PushButtonCoupler} {DeviceId}";
                return AppResources.UnKnownDeviceType ?? "";
            }
        }

        public int FunctionSet
        {
            get => 1;
            set { }
        }
    }
}
