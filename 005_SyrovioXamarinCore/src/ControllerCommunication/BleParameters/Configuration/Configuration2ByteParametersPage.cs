/*
 * Wraps a 16-byte configuration page as six unsigned 16-bit fields at offsets 0, 2, 4, 6, 8 and
 * 10. Each field is read and written in place in the base Data buffer through BitConverter, so the
 * byte order is the host's own. Bytes 12–15 are allocated but not exposed by any property.
 */
using System;
using System.Text;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameterHandling;

namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Configuration
{
    public class Configuration2ByteParametersPage : PcsParameter<byte[]>
    {
        #region Constants

        /// <summary>
        /// Buffer length allocated for the page; the last field ends at offset 11.
        /// </summary>
        public const int PackageSize = 0x10; /* bytes */

        #endregion

        #region Constructors

        public Configuration2ByteParametersPage(IPcsParameterHandler parameterHandler)
            : base(
                data: new byte[PackageSize],
                metaData: new ParameterMetaData(TopicIds.ConfigurationParameter, 0x80, PropertyType.Medium, typeof(Configuration2ByteParametersPage).Name, StopCondition.None, 8),
                parameterHandler: parameterHandler
            )
        {
        }

        #endregion

        #region Properties

        public ushort StandByTime
        {
            get
            {
                // Reads bytes 0–1 in host order, e.g. bytes 2C 01 on a little-endian host give
                // 300.
                return BitConverter.ToUInt16(Data, 0);
            }

            // Only the two bytes of this field are overwritten, so the neighbouring fields in the
            // shared buffer keep their values.
            set
            {
                var values = BitConverter.GetBytes(value);

                Data[0] = values[0];
                Data[1] = values[1];
            }
        }

        public ushort TunableWhiteAfterPowerUp
        {
            get
            {
                return BitConverter.ToUInt16(Data, 2);
            }

            set
            {
                var values = BitConverter.GetBytes(value);

                Data[2] = values[0];
                Data[3] = values[1];
            }
        }

        /// <summary>
        /// Configurable tunable-white upper bound at bytes 4–5. Nothing here checks it against
        /// MinTwLevel or against the physical limits stored further on.
        /// </summary>
        public ushort MaxTwLevel
        {
            get
            {
                return BitConverter.ToUInt16(Data, 4);
            }

            set
            {
                var values = BitConverter.GetBytes(value);

                Data[4] = values[0];
                Data[5] = values[1];
            }
        }

        /// <summary>
        /// Configurable lower bound at bytes 6–7. Like the other setters it writes whatever value
        /// it is given, with no range check.
        /// </summary>
        public ushort MinTwLevel
        {
            get
            {
                return BitConverter.ToUInt16(Data, 6);
            }

            set
            {
                var values = BitConverter.GetBytes(value);

                Data[6] = values[0];
                Data[7] = values[1];
            }
        }

        /// <summary>
        /// Physical limits occupy bytes 8–11, directly after the configurable limits, and follow
        /// the same two-byte pattern.
        /// </summary>
        public ushort PhysicalMaxTwLevel
        {
            get
            {
                return BitConverter.ToUInt16(Data, 8);
            }

            set
            {
                var values = BitConverter.GetBytes(value);

                Data[8] = values[0];
                Data[9] = values[1];
            }
        }

        public ushort PhysicalMinTwLevel
        {
            get
            {
                return BitConverter.ToUInt16(Data, 10);
            }

            set
            {
                var values = BitConverter.GetBytes(value);

                Data[10] = values[0];
                Data[11] = values[1];
            }
        }

        #endregion
    }
}
