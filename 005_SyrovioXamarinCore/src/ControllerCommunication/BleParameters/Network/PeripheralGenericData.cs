/*
 * Base for peripheral parameters whose buffer starts with a z index at byte 0 and a g index at
 * byte 1. Each subclass supplies the property code and the buffer length, then decodes its own
 * fields from the same Data. The metadata name always uses typeof(PeripheralGenericData), so every
 * subclass reports the same name. PeripheralInfo and PeripheralName both use code 0x0B, with 16-
 * and 14-byte buffers.
 */
using System;
using System.Linq;
using Syrovio.Xamarin.Core.Common.Utils;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Xamarin.Core.ControllerCommunication.Controller;

namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Network
{
    /// <summary>
    /// Remote values for ZigBee peripherals. No changes to App / BLE service required. New node or Query existing node can be used.  
    /// </summary>
    public class PeripheralGenericData : PcsParameter<byte[]>
    {
        #region Constructors

        /// <summary>
        /// propertyType becomes the metadata property number and packageSize the length of the
        /// zeroed buffer. Both indices are then written into it, so the length must be at least 2
        /// or the index setters throw IndexOutOfRangeException.
        /// </summary>
        public PeripheralGenericData(IPcsParameterHandler parameterHandler, byte propertyType, byte packageSize, byte zIndex = 0x00, byte gIndex = 0x00)
            : base(new ParameterMetaData(TopicIds.Network, propertyType, PropertyType.Medium, typeof(PeripheralGenericData).Name, StopCondition.None, 8), parameterHandler, new byte[packageSize])
        {
            ZIndex = zIndex;
            GIndex = gIndex;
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

        public byte GIndex
        {
            get
            {
                return Data[1];
            }
            set
            {
                Data[1] = value;
            }
        }

        #endregion
    }

    /// <summary>
    /// Remote values for ZigBee peripherals. No changes to App / BLE service required. New node or Query existing node can be used.  
    /// </summary>
    public class PeripheralInfo : PeripheralGenericData
    {
        #region Constants

        public const int PackageSize = 0x10 /* bytes */;
        public const int PeripheralNameSize = 12 /* bytes */;

        #endregion

        #region Constructors

        /// <summary>
        /// Uses code 0x0B and a 16-byte buffer; PeripheralName uses the same code with a 14-byte
        /// buffer.
        /// </summary>
        public PeripheralInfo(IPcsParameterHandler parameterHandler, byte zIndex = 0x00, byte gIndex = 0x00)
            : base(parameterHandler, 0x0B, 0x10, zIndex, gIndex)
        {

        }

        #endregion

        #region Properties

        public PeripheralType Type
        {
            get
            {
                // Unchecked cast of byte 0, so unknown codes give an unnamed PeripheralType.
                return (PeripheralType)Data[0];
            }
        }

        private byte[] NameData
        {
            get
            {
				// A new array of up to 12 bytes starting at byte 1.
				return Data.Skip(1).Take(PeripheralNameSize).ToArray();
            }
        }

        public string Name
        {
            get { return StringUtils.BytesToString(NameData); }
        }

        /// <summary>
        /// Wired/wireless and input/output are each a single flag with its negation, so every
        /// record reports exactly one of each pair.
        /// </summary>
        public bool IsWired
        {
            get { return BitUtils.IsBitSet(Data[0], 0x01); }
        }

        public bool IsWireless
        {
            get { return !IsWired; }
        }

        public bool IsInput
        {
            get { return BitUtils.IsBitSet(Data[0], 0x02); }
        }

        public bool IsOutput
        {
            get { return !IsInput; }
        }

        public bool IsSleepy
        {
            // A third flag tested on the same byte 0 as the wired and input flags.
            get { return BitUtils.IsBitSet(Data[0], 0x04); }
        }

        public PeripheralConnectionType PeripheralConnectionType
        {
            // Derived from IsWired alone, so it always agrees with IsWired and IsWireless.
            get { return IsWired ? PeripheralConnectionType.Wired : PeripheralConnectionType.Wireless; }
        }

        #endregion
    }

    /// <summary>
    /// Remote values for ZigBee peripherals. No changes to App / BLE service required. New node or Query existing node can be used.  
    /// </summary>
    public class PeripheralModelId : PeripheralGenericData
    {
        #region Constants

        public const int PackageSize = 0x10 /* bytes */;
        public const int ModelIdSize = 0x10 /* bytes */;

        #endregion

        #region Constructors

        /// <summary>
        /// Uses code 0x0D with a 16-byte buffer; the model id is read from byte 9 onward.
        /// </summary>
        public PeripheralModelId(IPcsParameterHandler parameterHandler, byte zIndex = 0x00, byte gIndex = 0x00)
            : base(parameterHandler, 0x0D, 0x10, zIndex, gIndex)
        {
        }

        #endregion

        #region Properties

        public byte[] ModelId
        {
            get
            {
                // Returns a fresh copy on each read, so edits to it do not reach Data.
                return Data.Skip(9).Take(ModelIdSize).ToArray();
            }
        }

        #endregion
    }

    public class PeripheralName : PeripheralGenericData
    {
        #region Constants

        /// <summary>
        /// Two index bytes plus the 12-byte name.
        /// </summary>
        public const int PackageSize = 14;
        public const int PeripheralNameSize = 12 /* bytes */;

        #endregion

        #region Constructors

        /// <summary>
        /// Passes its own PackageSize, so the initial buffer is 14 bytes.
        /// </summary>
        public PeripheralName(IPcsParameterHandler parameterHandler, byte zIndex = 0x00, byte gIndex = 0x00)
            : base(parameterHandler, 0x0B, PackageSize, zIndex, gIndex)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Offset is 2 bytes which contains zIndex and gIndex.
        /// </summary>
        private byte[] NameData
        {
            get
            {
                // At most 12 bytes after the two index bytes.
                return Data.Skip(2).Take(PeripheralNameSize).ToArray();
            }
        }

        public string Name
        {
            get { return StringUtils.BytesToString(NameData); }
            // Replaces Data with a new array made of the current z and g indices followed by the
            // encoded name. The array initializer reads the indices before Data is replaced, so
            // they carry over. The buffer length then follows the encoded name's length instead of
            // staying 14.
            set { Data = new[] {ZIndex, GIndex}.Concat(StringUtils.StringToBytes(value)).ToArray(); }
        }

        #endregion
    }
}
