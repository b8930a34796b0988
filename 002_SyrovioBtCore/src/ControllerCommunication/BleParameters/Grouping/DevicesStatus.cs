using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.Utils;
using System.Threading.Tasks;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.Grouping
{
    /// <summary>
    /// Class DevicesStatus.
    /// </summary>
    /// <seealso cref="PcsParameter{byte[]}" />
    public class DevicesStatus: PcsParameter<byte[]>
    {

        #region Used Enums              
        /// <summary>
        /// MetaDataIndexes
        /// </summary>
        public enum MetaDataIndexes
        {
            ControllerState = 0,
            AddressingProgress = 1,
            EcgDevicesCount = 2,
            DefaultGroupNameBitmask = 3,                                               
            PbcDevicesCount = 8,
            PsDevicesCount = 9,
            LsDevicesCount = 10
            
        }
        #endregion 
        #region Parameter Data Limits

        public const int PackageSize = 11;
        #endregion
        #region Parameter fields
        public ControllerStateMachine StateMachine
        {
            get => (ControllerStateMachine)Data[(int)MetaDataIndexes.ControllerState];
        }
        public byte AddressingProgress
        {
            get => (byte)System.Math.Min(Data[(int)MetaDataIndexes.AddressingProgress], (byte)100);
           
        }
        public byte EcgDevicesCount
        {
            get => Data[(int)MetaDataIndexes.EcgDevicesCount];
        }
        public ushort GroupNameBitmask2
        {
            get => (ushort)(Data[(int)MetaDataIndexes.DefaultGroupNameBitmask] |
                (Data[(int)MetaDataIndexes.DefaultGroupNameBitmask + 1] << 8));
        }

        public byte InputDevicePbcCount
        {
            get => Data[(int)MetaDataIndexes.PbcDevicesCount];
        }
        public byte InputDevicePsCount
        {
            get => Data[(int)MetaDataIndexes.PsDevicesCount];
        }
        public byte InputDeviceLsCount
        {
            get => Data[(int)MetaDataIndexes.LsDevicesCount];
        }
        #endregion
        /// <summary>
        /// Initializes a new instance of the <see cref="DevicesStatus" /> class.
        /// </summary>
        /// <param name="parameterHandler">The parameter handler.</param>
        public DevicesStatus(IPcsParameterHandler parameterHandler)
            : base(new ParameterMetaData(TopicIds.ConnectedDevicesInfo,
                2,
                PropertyType.Medium,
                nameof(DevicesStatus),
                StopConditions.None,
                8), parameterHandler, new byte[PackageSize])
        { }

        /// <summary>
        /// Gets the parameters asynchronous.
        /// </summary>
        /// <returns>Task&lt;(System.Boolean, System.Byte[])&gt;.</returns>
        public async Task<(bool, byte[])> GetParametersAsync(bool forceLoad = false)
        {

            return await GetAsync(forceLoad);
        }
        /// <summary>
        /// Gets the number of addressed devices.
        /// </summary>
        /// <returns>System.Int32.</returns>
        public int GetNumberOfAddressedDevices()
        {
            return (int)EcgDevicesCount;
        }
       
        /// <summary>
        /// Determines whether [has group default name] [the specified group identifier default name].
        /// </summary>
        /// <param name="groupIdDefaultName">The group identifier default name.</param>
        /// <returns><c>true</c> if [has group default name] [the specified group identifier default name]; otherwise, <c>false</c>.</returns>
        public bool HasGroupDefaultName(byte groupIdDefaultName)
        {
            //// NOTE: Bit mask has value 1 (true) when NO default group id is found in the connected devices
            return !BitUtils.IsBitSet((uint)GroupNameBitmask2, groupIdDefaultName);
        }

        /// <summary>
        /// Gets the number of push button coupler devices.
        /// </summary>
        /// <returns>System.Int32.</returns>
        public int GetNumberOfPushButtonCouplerDevices()
        {
            return (int)InputDevicePbcCount;
        }

        /// <summary>
        /// Gets the number of presence sensor devices.
        /// </summary>
        /// <returns>System.Int32.</returns>
        public int GetNumberOfPresenceSensorDevices()
        {
            return (int)InputDevicePsCount;
        }

        /// <summary>
        /// Gets the number of light sensor devices.
        /// </summary>
        /// <returns>System.Int32.</returns>
        public int GetNumberOfLightSensorDevices()
        {
            return (int)InputDeviceLsCount;
        }

        /// <summary>
        /// Determines whether [has input device connected].
        /// </summary>
        /// <returns><c>true</c> if [has input device connected]; otherwise, <c>false</c>.</returns>
        public bool HasInputDeviceConnected()
        {
            return (GetNumberOfPushButtonCouplerDevices() + GetNumberOfPresenceSensorDevices() + GetNumberOfLightSensorDevices()) > 0;
        }

        /// <summary>
        /// Determines whether [has push button coupler devices connected].
        /// </summary>
        /// <returns><c>true</c> if [has push button coupler devices connected]; otherwise, <c>false</c>.</returns>
        public bool HasPushButtonCouplerDevicesConnected()
        {
            return GetNumberOfPushButtonCouplerDevices() > 0;
        }

        /// <summary>
        /// Determines whether [has presence sensor devices connected].
        /// </summary>
        /// <returns><c>true</c> if [has presence sensor devices connected]; otherwise, <c>false</c>.</returns>
        public bool HasPresenceSensorDevicesConnected()
        {
            return GetNumberOfPresenceSensorDevices() > 0;
        }

        /// <summary>
        /// Determines whether [has light sensor devices connected].
        /// </summary>
        /// <returns><c>true</c> if [has light sensor devices connected]; otherwise, <c>false</c>.</returns>
        public bool HasLightSensorDevicesConnected()
        {
            return GetNumberOfLightSensorDevices() > 0;
        }
    }

}
