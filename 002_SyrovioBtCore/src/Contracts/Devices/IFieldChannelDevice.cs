/*
 * Identifies a field device by its controller id, device id, type and one-byte address.
 */
using Syrovio.Bt.Core.Models.Enums;

namespace Syrovio.Bt.Core.Contracts.Devices
{
    public interface IFieldChannelDevice
    {
        int ControllerId { get; set; }
        int DeviceId { get; set; }
        FieldDeviceType DeviceType { get; set; }
        byte Address { get; set; }
    }
}
