using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.Models.Enums;
using System;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.Grouping
{
    /// <summary>
    /// Class BallastGroup.
    /// Implements the <see cref="Syrovio.Bt.Core.ControllerCommunication.BleParameters.PcsParameter{System.Byte[]}" />
    /// </summary>
    /// <seealso cref="Syrovio.Bt.Core.ControllerCommunication.BleParameters.PcsParameter{System.Byte[]}" />
    public class BallastGroup : PcsParameter<byte[]>
    {
        #region Enums used
        /// <summary>
        /// Enum MetaDataIndexes
        /// </summary>
        public enum MetaDataIndexes
        {
            DeviceAddress = 0,
            GroupNumber = 1
        }
        #endregion
        #region Parameter Data Limits

        public const int PackageSize = 2;
        #endregion
        #region Fields

        #endregion
        /// <summary>
        /// Initializes a new instance of the <see cref="BallastGroup" /> class.
        /// </summary>
        public BallastGroup(IPcsParameterHandler parameterHandler)
            : base(new ParameterMetaData(TopicIds.ConnectedDevicesInfo,
                4,
                PropertyType.Medium,
                nameof(BallastGroup),
                StopConditions.None,
                8), parameterHandler, new byte[PackageSize])
        { }

        /// <summary>
        /// Sets the group identifier asynchronous.
        /// </summary>
        /// <param name="deviceId">The device identifier.</param>
        /// <param name="groupId">The group identifier.</param>
        /// <returns>Task&lt;System.Boolean&gt;.</returns>
        public async System.Threading.Tasks.Task<bool> SetGroupIdAsync(int deviceId, GroupIdType groupId)
        {
            if (deviceId >= 64 || (int)groupId >= 5)
            {
                throw new ArgumentOutOfRangeException();
            }

            byte[] data = new byte[PackageSize] { (byte)deviceId, (byte)(int)groupId };
            return await SetAsync(data);
        }

    }

}
