/*
 * Peripheral record built on PeripheralGenericData with property code 0x0C and a 17-byte buffer.
 * The read-only fields are node id at 0–1, a six-byte MAC address at 2–7, version at 8 and a
 * six-byte vendor field at 9–14. The z and g indices that the base constructor writes sit in bytes
 * 0 and 1, the same bytes NodeId decodes.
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
    public class PeripheralData : PeripheralGenericData
    {
        #region Constants

        public const int PackageSize = 0x11 /* bytes */;

        public const int MacAddressSize = 6 /* bytes */;
        public const int VendorSize = 6 /* bytes */;

        #endregion

        #region Constructors

        /// <summary>
        /// The 0x11 passed here equals PackageSize, so the two must be changed together.
        /// </summary>
        public PeripheralData(IPcsParameterHandler parameterHandler, byte zIndex = 0x00, byte gIndex = 0x00)
            : base(parameterHandler, 0x0C, 0x11, zIndex, gIndex)
        {
        }

        #endregion

        #region Properties

        public uint NodeId
        {
            get
            {
                // Bytes 0–1 are read as unsigned 16-bit in host order and widened to uint.
                return BitConverter.ToUInt16(Data, 0);
            }
        }

        public byte[] MacAddress
        {
            get
            {
                // Skip and Take build a new array on every read, so changing the returned array
                // does not change Data.
                return Data.Skip(2).Take(MacAddressSize).ToArray();
            }
        }

        public byte Version
        {
            get
            {
                return Data[8];
            }
        }

        public byte[] Vendor
        {
            get
            {
                // Also a fresh copy, holding at most six bytes starting at byte 9.
                return Data.Skip(9).Take(VendorSize).ToArray();
            }
        }

        #endregion
    }
}
