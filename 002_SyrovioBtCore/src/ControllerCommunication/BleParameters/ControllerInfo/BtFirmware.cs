/*
 * Decodes the Bluetooth module firmware version from a 4-byte controller-info parameter, with one
 * layout in bytes 2–3 and an older layout in bytes 0–1.
 */
using System;
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.Models;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.ControllerInfo
{
    public class BtFirmware : PcsParameter<byte[]>
    {
        public const int PackageSize = 4;

        public BtFirmware(IPcsParameterHandler parameterHandler) : base(new ParameterMetaData(TopicIds.ControllerInfo, (byte)ControllerInfoPropertyIds.BtModule, PropertyType.Short, typeof(BtFirmware).Name, StopConditions.None, 8), parameterHandler, new byte[PackageSize])
        {
        }

        /// <summary>
        /// Byte 3 is the major part, and byte 2 packs minor and build as its high and low nibbles:
        /// Data[3] = 2 and Data[2] = 0x35 give 2.3.5.
        /// </summary>
        public Version BtFwVersion => new Version(Data[3], (Data[2] & 0xF0) >> 4, Data[2] & 0x0F);
        
        public Version BtFwVersionOldVersion => new Version(Data[1], (Data[0] & 0xF0) >> 4, Data[0] & 0x0F);
    }
}
