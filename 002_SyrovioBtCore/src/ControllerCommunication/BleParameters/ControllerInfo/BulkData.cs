/*
 * Reads hardware and firmware versions and two password flags out of a 17-byte controller-info
 * bulk parameter registered under the name "bulkData".
 */
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.Utils;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.ControllerInfo
{
    public class BulkData : PcsParameter<byte[]>
    {
        public const int PackageSize = 17;

        public BulkData(IPcsParameterHandler parameterHandler) : base(new ParameterMetaData(TopicIds.ControllerInfo, (byte)ControllerInfoPropertyIds.Bulk, PropertyType.Medium, "bulkData", StopConditions.None, 8), parameterHandler, new byte[PackageSize])
        {
        }

        /// <summary>
        /// Build is a little-endian 16-bit value taken from bytes 0–1: Data[3] = 1, Data[2] = 4,
        /// Data[1] = 0x01 and Data[0] = 0x02 give 1.4.258.
        /// </summary>
        public System.Version HwVersion => new System.Version(Data[3], Data[2], Data[1] << 8 | Data[0]);

        public System.Version FwVersion => new System.Version(Data[7], Data[6], Data[5] << 8 | Data[4]);

        public bool PasswordAdminState => Data[8].IsBitSet(0);

        public bool PasswordUserState => Data[8].IsBitSet(1);
    }
}
