/*
 * Sends one chunk of firmware file data as a Long-type firmware-updater parameter, using the byte
 * array the caller supplies. During each send it hooks the caller's callback to the handler's
 * LongCharacteristicPackageSent event, so the caller hears about each package of the long write
 * only while this chunk is in flight.
 */
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameterHandling;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.FirmwareUpdate
{
    public class FileDataPackage : PcsParameter<byte[]>
    {
        #region Fields

        /// <summary>
        /// Required callback; the constructor rejects null so that SetAsync always has a handler to
        /// attach and detach.
        /// </summary>
        private readonly EventHandler<PackageTransmissionEventArgs> _longCharacteristicPackageSentCallback;

        #endregion

        #region Constructors

        public FileDataPackage(IPcsParameterHandler parameterHandler, byte[] data, EventHandler<PackageTransmissionEventArgs> longCharacteristicPackageSentCallback) : 
            base(new ParameterMetaData(TopicIds.FirmwareUpdater, 0x01, PropertyType.Long, typeof(FileDataPackage).Name, StopCondition.None, 8), parameterHandler, data)
        {
            if (longCharacteristicPackageSentCallback == null)
            {
                throw new ArgumentNullException(nameof(longCharacteristicPackageSentCallback));
            }

            _longCharacteristicPackageSentCallback = longCharacteristicPackageSentCallback;
        }

        #endregion

        #region API

        /// <summary>
        /// Subscribes before delegating to the base send and unsubscribes in finally, so the
        /// callback is removed even when the send throws or is cancelled. Without the removal, each
        /// later send would add another subscription and the callback would fire several times per
        /// package.
        /// </summary>
        public override async Task<bool> SetAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            ParameterHandler.LongCharacteristicPackageSent += _longCharacteristicPackageSentCallback;
            try
            {
                return await base.SetAsync(cancellationToken);
            }
            finally
            {
                ParameterHandler.LongCharacteristicPackageSent -= _longCharacteristicPackageSentCallback;
            }
        }

        #endregion
    }
}
