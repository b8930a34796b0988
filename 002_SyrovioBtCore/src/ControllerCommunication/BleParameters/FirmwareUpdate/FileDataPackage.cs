/*
 * Sends one firmware file chunk as the Long property id 1 of the FirmwareUpdater topic. SetAsync
 * subscribes the caller's progress callback to the handler's LongCharacteristicPackageSent event
 * only while the write runs, so progress reports reach the caller for this package alone.
 */
namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.FirmwareUpdate
{
	using global::Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
	using System;
	using System.Threading;

	/// <summary>
	/// GATT Profile | Firmware Update
	/// </summary>
	public class FileDataPackage : PcsParameter<byte[]>
	{
		private readonly EventHandler<PackageTransmissionEventArgs> _longCharacteristicPackageSentCallback;

		public FileDataPackage(IPcsParameterHandler parameterHandler, byte[] data, EventHandler<PackageTransmissionEventArgs> longCharacteristicPackageSentCallback)
			: base(new ParameterMetaData(TopicIds.FirmwareUpdater, 1, PropertyType.Long, nameof(FileDataPackage), StopConditions.None, 8), parameterHandler, data)
		{
			// A null callback is rejected here because SetAsync subscribes it without any further
			// check.
			if (longCharacteristicPackageSentCallback == null)
			{
				throw new ArgumentNullException(nameof(longCharacteristicPackageSentCallback));
			}
			_longCharacteristicPackageSentCallback = longCharacteristicPackageSentCallback;
		}

		public override async System.Threading.Tasks.Task<bool> SetAsync(CancellationToken cancellationToken = default(CancellationToken))
		{
			// Subscribe for the sending progress event.
			ParameterHandler.LongCharacteristicPackageSent += _longCharacteristicPackageSentCallback;

			// The finally block removes the subscription even when base.SetAsync throws or is
			// cancelled. Without it, later sends through the same handler would also fire this
			// callback.
			try
			{
				bool res = await base.SetAsync(cancellationToken);

				return res;
			}
			finally
			{
				// Unsubscribe.
				ParameterHandler.LongCharacteristicPackageSent -= _longCharacteristicPackageSentCallback;
			}
		}
	}
}
