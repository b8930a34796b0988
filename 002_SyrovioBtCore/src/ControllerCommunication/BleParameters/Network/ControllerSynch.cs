/*
 * Holds a 17-byte network parameter for one controller slot. Byte 0 carries a selector value given
 * at construction, and byte 1 packs two independent two-bit synchronisation modes: bits 0–1 behind
 * PirSynchType and bits 2–3 behind PbSynchType. The properties read and write directly in the base
 * Data buffer. Each setter first reads the current byte 1, so changing one mode leaves the other
 * mode's bits and bits 4–7 as they were. The static helpers do all encoding and decoding and are
 * public, so callers can apply them to raw bytes without an instance.
 */
using System;
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.Utils;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.Network
{
    public class ControllerSynch : PcsParameter<byte[]>
    {
        #region Constants

        /// <summary>
        /// Length of the zeroed buffer handed to the base constructor; the properties here only
        /// ever touch the first two bytes.
        /// </summary>
        public const int PackageSize = 17 /* bytes */;

        #endregion

        #region Constructors

        public ControllerSynch(IPcsParameterHandler parameterHandler, byte zIndex = 0x00)
            : base(new ParameterMetaData(TopicIds.Network, 8, PropertyType.Medium, typeof(ControllersList).Name, StopConditions.None, 8), parameterHandler, new byte[PackageSize])
        {
            // Written after the base constructor has allocated the zeroed buffer, so a new
            // instance starts with the index in byte 0 and zero everywhere else (default index 0).
            ZIndex = zIndex;
        }

        #endregion

        #region Properties

        public byte ZIndex
        {
            get
            {
                return Data[0];
            }
            set
            {
                Data[0] = value;
            }
        }

        public SynchType PirSynchType
        {
            get
            {
                return GetPirSynchTypeFromByte(Data[1]);
            }
            set
            {
                // The current byte 1 is passed in so the Pb bits survive, e.g. byte 0x0C with
                // OnlySend becomes 0x0D.
                Data[1] = SetPirSynchTypeToByte(Data[1], value);
            }
        }

        public SynchType PbSynchType
        {
            get
            {
                return GetPbSynchTypeFromByte(Data[1]);
            }
            set
            {
                Data[1] = SetPbSynchTypeToByte(Data[1], value);
            }
        }

        #endregion

        #region Static methods

        /// <summary>
        /// Bit 2 marks sending and bit 3 marks listening: NoSynch clears both, FullySynched sets
        /// both, OnlySend sets only bit 2 and OnlyListen sets only bit 3. All other bits of the
        /// input are returned unchanged, e.g. 0x01 with FullySynched gives 0x0D. A value outside
        /// the four cases throws ArgumentOutOfRangeException.
        /// </summary>
        public static byte SetPbSynchTypeToByte(byte data, SynchType synchType)
        {
            switch (synchType)
            {
                case SynchType.NoSynch:
                    {
                        data = BitUtils.ResetBit(data, 3);
                        data = BitUtils.ResetBit(data, 2);
                        break;
                    }
                case SynchType.FullySynched:
                    {
                        data = BitUtils.SetBit(data, 3);
                        data = BitUtils.SetBit(data, 2);
                        break;
                    }
                case SynchType.OnlySend:
                    {
                        data = BitUtils.ResetBit(data, 3);
                        data = BitUtils.SetBit(data, 2);
                        break;
                    }
                case SynchType.OnlyListen:
                    {
                        data = BitUtils.SetBit(data, 3);
                        data = BitUtils.ResetBit(data, 2);
                        break;
                    }
                default:
                    throw new ArgumentOutOfRangeException(nameof(synchType), synchType, null);
            }

            return data;
        }

        /// <summary>
        /// Same scheme moved down to bit 0 (send) and bit 1 (listen), e.g. 0x00 with FullySynched
        /// gives 0x03 and 0x0C with OnlyListen gives 0x0E.
        /// </summary>
        public static byte SetPirSynchTypeToByte(byte data, SynchType synchType)
        {
            switch (synchType)
            {
                case SynchType.NoSynch:
                    {
                        data = BitUtils.ResetBit(data, 1);
                        data = BitUtils.ResetBit(data, 0);
                        break;
                    }
                case SynchType.FullySynched:
                    {
                        data = BitUtils.SetBit(data, 1);
                        data = BitUtils.SetBit(data, 0);
                        break;
                    }
                case SynchType.OnlySend:
                    {
                        data = BitUtils.ResetBit(data, 1);
                        data = BitUtils.SetBit(data, 0);
                        break;
                    }
                case SynchType.OnlyListen:
                    {
                        data = BitUtils.SetBit(data, 1);
                        data = BitUtils.ResetBit(data, 0);
                        break;
                    }
                default:
                    throw new ArgumentOutOfRangeException(nameof(synchType), synchType, null);
            }

            return data;
        }

        /// <summary>
        /// Inverse of SetPbSynchTypeToByte. The send bit is tested first, then the listen bit, so
        /// all four combinations map to a value and decoding never throws. Bits outside 2–3 are
        /// ignored, e.g. 0x09 (only bit 3 of the pair set) gives OnlyListen.
        /// </summary>
        public static SynchType GetPbSynchTypeFromByte(byte data)
        {
            if (BitUtils.IsBitSet(data, 2))
            {
                if (BitUtils.IsBitSet(data, 3))
                {
                    return SynchType.FullySynched;
                }

                return SynchType.OnlySend;
            }

            if (BitUtils.IsBitSet(data, 3))
            {
                return SynchType.OnlyListen;
            }

            return SynchType.NoSynch;
        }

        /// <summary>
        /// Same decoding on bits 0 and 1, e.g. 0x0D has bit 0 set and bit 1 clear, so it gives
        /// OnlySend regardless of the Pb bits above.
        /// </summary>
        public static SynchType GetPirSynchTypeFromByte(byte data)
        {
            if (BitUtils.IsBitSet(data, 0))
            {
                if (BitUtils.IsBitSet(data, 1))
                {
                    return SynchType.FullySynched;
                }

                return SynchType.OnlySend;
            }

            if (BitUtils.IsBitSet(data, 1))
            {
                return SynchType.OnlyListen;
            }

            return SynchType.NoSynch;
        }

        #endregion
    }
}
