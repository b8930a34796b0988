/*
 * Represents configuration parameter 41, the 17-byte settings of a four-channel push-button
 * coupler, and converts between those bytes and InpDevPbcConfiguration. Reading first puts the
 * device id into Data, then fetches through the base GetAsync and decodes the result. Writing
 * encodes a configuration into Data and sends it through the base SetAsync. The layout is one id
 * byte followed by four blocks of four bytes: short-press command, long-press command, and a
 * 16-bit target stored low byte first.
 */
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Devices;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.Models;
using Syrovio.Bt.Core.Models.Enums;
using Syrovio.Bt.Core.Models.InputDevice;
using Syrovio.Bt.Core.Utils.MultiPushButton;
using System;
using System.Threading.Tasks;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.Configuration
{
    public class PushButtonCouplerBehaviour : PcsParameter<byte[]>
    {
        public PushButtonCouplerBehaviour(IPcsParameterHandler parameterHandler)
            : base(new ParameterMetaData(TopicIds.ConfigurationParameter, 41, PropertyType.Medium, "PushButtonCouplerBehaviour", StopConditions.None, 8),
                  parameterHandler, new byte[PackageSize])
        {
        }

        /// <summary>
        /// One id byte plus four channels of four bytes each.
        /// </summary>
        public const int PackageSize = 17;

        #region MethodsAccess

        /// <summary>
        /// Reads and writes byte 0 of Data directly, so it reflects whatever the last read or write
        /// left there.
        /// </summary>
        public byte DeviceId
        {
            get
            {
                return Data[(int)MetaDataIndexes.DevId];
            }
            set
            {
                Data[(int)MetaDataIndexes.DevId] = value;
            }
        }

        public async Task<(bool IsOk, InpDevPbcConfiguration PbcConfiguration)> GetParametersAsync(byte deviceId, bool forceLoad = false)
        {
            var success = false;

            // Data is replaced by the result of InitToDeviceId for the requested device before the
            // fetch is made.
            Data = InpDevConfigurationParamers.InitToDeviceId(Data, 0, deviceId);

            // forceLoad is passed unchanged to the base GetAsync.
            var (isOk, pbcConfigRaw) = await GetAsync(forceLoad);

            success = isOk;
            // The raw bytes are decoded whether or not isOk is true, so callers should check IsOk
            // before using the configuration.
            return (success, ConvToPbcConfiguration(pbcConfigRaw));
        }

        public async Task<bool> SetParametersAsync(InpDevPbcConfiguration pbcConfiguration)
        {
            // Data is overwritten before sending, so after the call it holds the encoded
            // configuration.
            Data = ConvToConfigurationByte(pbcConfiguration);
            return await SetAsync(Data);
        }

        /// <summary>
        /// Example: a ChannelA.TargetGp16 of 0x0105 becomes 05 01 at indexes 3 and 4. Each command
        /// is one byte from PbcUtils.CmdExtToByte. The element order must stay in step with
        /// MetaDataIndexes.
        /// </summary>
        public byte[] ConvToConfigurationByte(InpDevPbcConfiguration pbcConfiguration)
        {
            return new byte[]
            {
                pbcConfiguration.Id,
                PbcUtils.CmdExtToByte(pbcConfiguration.ChannelA.CommandExtendedSp),
                PbcUtils.CmdExtToByte(pbcConfiguration.ChannelA.CommandExtendedLp),
                (byte)((ushort)pbcConfiguration.ChannelA.TargetGp16 & 0xFF),
                (byte)(((ushort)pbcConfiguration.ChannelA.TargetGp16 & 0xFF00) >> 8),
                PbcUtils.CmdExtToByte(pbcConfiguration.ChannelB.CommandExtendedSp),
                PbcUtils.CmdExtToByte(pbcConfiguration.ChannelB.CommandExtendedLp),
                (byte)((ushort)pbcConfiguration.ChannelB.TargetGp16 & 0xFF),
                (byte)(((ushort)pbcConfiguration.ChannelB.TargetGp16 & 0xFF00) >> 8),
                PbcUtils.CmdExtToByte(pbcConfiguration.ChannelC.CommandExtendedSp),
                PbcUtils.CmdExtToByte(pbcConfiguration.ChannelC.CommandExtendedLp),
                (byte)((ushort)pbcConfiguration.ChannelC.TargetGp16 & 0xFF),
                (byte)(((ushort)pbcConfiguration.ChannelC.TargetGp16 & 0xFF00) >> 8),
                PbcUtils.CmdExtToByte(pbcConfiguration.ChannelD.CommandExtendedSp),
                PbcUtils.CmdExtToByte(pbcConfiguration.ChannelD.CommandExtendedLp),
                (byte)((ushort)pbcConfiguration.ChannelD.TargetGp16 & 0xFF),
                (byte)(((ushort)pbcConfiguration.ChannelD.TargetGp16 & 0xFF00) >> 8)
            };
        }

        public InpDevPbcConfiguration ConvToPbcConfiguration(byte[] pbcConfigurationBytes)
        {
            // Expects at least 17 bytes. Channel initialisers without new assign into the channel
            // objects that the new InpDevPbcConfiguration already holds. Double press is not part
            // of the packet, so every channel gets the disabled value with 0. Each bitmask is
            // rebuilt as low byte plus high byte shifted left by 8, the same low-then-high order
            // ConvToConfigurationByte writes.
            InpDevPbcConfiguration CnfDevModel = new InpDevPbcConfiguration
            {
                Id = pbcConfigurationBytes[(int)MetaDataIndexes.DevId],
                ChannelA =
                {
                    Position = 1,
                    CommandExtendedSp = PbcUtils.ByteToCmdSpExtended(pbcConfigurationBytes[(int)MetaDataIndexes.ChA_SP]),
                    CommandExtendedLp = PbcUtils.ByteToCmdLpExtended(pbcConfigurationBytes[(int)MetaDataIndexes.ChA_LP]),
                    CommandExtendedDp = (PbCommandsDp.Disabled,0),
                    TargetGroupBitMask = (ushort)(pbcConfigurationBytes[(int)MetaDataIndexes.ChA_Target] + (pbcConfigurationBytes[(int)MetaDataIndexes.ChA_Target+1] << 8))
                },
                ChannelB =
                {
                    Position = 2,
                    CommandExtendedSp = PbcUtils.ByteToCmdSpExtended(pbcConfigurationBytes[(int)MetaDataIndexes.ChB_SP]),
                    CommandExtendedLp = PbcUtils.ByteToCmdLpExtended(pbcConfigurationBytes[(int)MetaDataIndexes.ChB_LP]),
                    CommandExtendedDp = (PbCommandsDp.Disabled,0),
                    TargetGroupBitMask = (ushort)(pbcConfigurationBytes[(int)MetaDataIndexes.ChB_Target] + (pbcConfigurationBytes[(int)MetaDataIndexes.ChB_Target + 1] << 8))
                },
                ChannelC =
                {
                    Position = 3,
                    CommandExtendedSp = PbcUtils.ByteToCmdSpExtended(pbcConfigurationBytes[(int)MetaDataIndexes.ChC_SP]),
                    CommandExtendedLp = PbcUtils.ByteToCmdLpExtended(pbcConfigurationBytes[(int)MetaDataIndexes.ChC_LP]),
                    CommandExtendedDp = (PbCommandsDp.Disabled,0),
                    TargetGroupBitMask = (ushort)(pbcConfigurationBytes[(int)MetaDataIndexes.ChC_Target] + (pbcConfigurationBytes[(int)MetaDataIndexes.ChC_Target + 1] << 8))
                },
                ChannelD =
                {
                    Position = 4,
                    CommandExtendedSp = PbcUtils.ByteToCmdSpExtended(pbcConfigurationBytes[(int)MetaDataIndexes.ChD_SP]),
                    CommandExtendedLp = PbcUtils.ByteToCmdLpExtended(pbcConfigurationBytes[(int)MetaDataIndexes.ChD_LP]),
                    CommandExtendedDp = (PbCommandsDp.Disabled,0),
                    TargetGroupBitMask = (ushort)(pbcConfigurationBytes[(int)MetaDataIndexes.ChD_Target] + (pbcConfigurationBytes[(int)MetaDataIndexes.ChD_Target + 1] << 8))
                },
            };
            return CnfDevModel;
        }

        #endregion

        #region Subenums

        /// <summary>
        /// Positions in the 17-byte packet. Each target occupies its own index and the next one,
        /// which is why each channel starts four bytes after the previous one.
        /// </summary>
        public enum MetaDataIndexes : byte
        {
            DevId     = 0,
            ChA_SP    = 1,
            ChA_LP    = 2,
            ChA_Target= 3,
            ChB_SP    = 5,
            ChB_LP    = 6,
            ChB_Target= 7,
            ChC_SP    = 9,
            ChC_LP    = 10,
            ChC_Target= 11,
            ChD_SP    = 13,
            ChD_LP    = 14,
            ChD_Target= 15,
        }

        /// <summary>
        /// Start of each channel block counted from byte 1; for example, 1 + B (4) is ChB_SP (5).
        /// </summary>
        public enum ChannelDataOffset : int
        {
            A = 0,
            B = 4,
            C = 8,
            D = 12,
        }

        /// <summary>
        /// Maps coupler numbers 1 to 4 onto zero-based values 0 to 3.
        /// </summary>
        public enum PbcNrToAddress : int
        {
            Pbc1 = 0,
            Pbc2 = 1,
            Pbc3 = 2,
            Pbc4 = 3,
        }

        #endregion
    }
}
