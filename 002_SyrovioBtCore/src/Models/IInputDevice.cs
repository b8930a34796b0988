using Syrovio.Bt.Core.Models.Enums;

namespace Syrovio.Bt.Core.Models
{
    /// <summary>
    /// All needed information for an Input Device
    /// </summary>
    public interface IInputDevice
    {
        FieldDeviceType DeviceType { get; set; }
        byte DeviceId { get; set; }
        InputChannelType FuncType { get; set; }
        byte ChannelAddress { get; set; }
        string Name { get; }
        int FunctionSet { get; set; }
    }
}
