/*
 * Provides the shared read, write and notify handling for one GATT characteristic; subclasses
 * supply only the byte conversion in Getter and Setter. Reads, writes and notification setup each
 * run as a command on the shared IBleCommandQueue with 5000 as the timeout argument, so they are
 * serialised with other queued BLE traffic. The service and the characteristic are each looked up
 * lazily once and then cached, and a faulted or cancelled lookup causes both to be looked up again
 * on the next use. Incoming notifications are decoded by Getter and passed to the optional
 * callback.
 */
namespace Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling
{
    using System;
    using System.Threading.Tasks;
    using Plugin.BLE.Abstractions.Contracts;
    using global::Syrovio.Bt.Core.Utils;
    using global::Syrovio.Bt.Core.Contracts;
    using global::Syrovio.Bt.Core.Helpers;
    using System.Threading;
    using Plugin.BLE.Abstractions.Exceptions;
    using Plugin.BLE.Abstractions.Extensions;

    public abstract class GenericCharacteristicHandler<T> : ICharacteristicHandler<T>
    {
        public static int DelayTimeBeforeRead = 200;

        protected readonly IBleCommandQueue BleCommandQueue;
        /// <summary>
        /// Cached characteristic lookup. CreateProviderTasks replaces it when a previous lookup
        /// faulted or was cancelled.
        /// </summary>
        private Lazy<Task<ICharacteristic>> _characteristicProviderTask;
        private Lazy<Task<IService>> _serviceProviderTask;
        private readonly IDevice _bleDevice;
        private readonly Action<T> _notificationCallback;
        private readonly Guid _gattServiceUuid;
        private readonly Guid _gattCharacteristicUuid;

        /// <summary>
        /// The characteristic currently subscribed for value updates, or null when notifications
        /// are stopped. StopNotifications needs it to detach the handler.
        /// </summary>
        private ICharacteristic _notificationCharacteristic;

        protected GenericCharacteristicHandler(
            IDevice bleDevice,
            Guid gattServiceUuid,
            Guid gattCharacteristicUuid,
            Action<T> notificationCallback = null)
        {
            // The queue is obtained from the service locator, so it must be registered before any
            // handler is constructed.
            BleCommandQueue = ServiceUtils.GetService<IBleCommandQueue>();
            _gattServiceUuid = gattServiceUuid;
            _gattCharacteristicUuid = gattCharacteristicUuid;
            _notificationCallback = notificationCallback;
            _bleDevice = bleDevice;
            CreateProviderTasks();
        }

        /// <summary>
        /// The flag reports whether the underlying read succeeded. The payload is decoded even
        /// after a failed read, so callers should check the flag before using it.
        /// </summary>
        public virtual async Task<(bool success, T)> GetAsync()
        {
            (bool isOk, T payload) = await BleCommandQueue.EnqueueCommand(ReadCharacteristicAsync, "Read Value", 5000);
            return (isOk, payload);
        }

        public virtual Task<bool> SetAsync(T value, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The lookup runs inside the queued command and outside the try block, so a missing
            // service surfaces as an InvalidOperationException from the queued command rather than
            // as a false result.
            return BleCommandQueue.EnqueueCommand(async () =>
            {
                var characteristic = await GetCharacteristicAsync();
                var bytes = Setter(value);
                try
                {
                    // Exceptions from the write are logged and reported as false; otherwise the
                    // result of WriteAsync is returned.
                    var result = await characteristic.WriteAsync(bytes);
                    Logger.Debug("Wrote value: " + bytes.ToHexString());
                    return result;
                }
                catch (Exception e)
                {
                    Logger.Exception("WriteAsync", e);
                    return false;
                }
            }, "Write Value", 5000);
        }

        public virtual async Task StartNotificationsAsync()
        {
            try
            {
                // Detaching any earlier subscription first keeps OnCharacteristicValueUpdated from
                // being attached twice when this method is called repeatedly.
                StopNotifications();

                await BleCommandQueue.EnqueueCommand(async () =>
                {
                    _notificationCharacteristic = await GetCharacteristicAsync();

                    if (_notificationCharacteristic != null)
                    {
                        Logger.Debug($"Characteristic can Read [{(_notificationCharacteristic.CanRead ? "Y" : "N")}], Write [{(_notificationCharacteristic.CanWrite ? "Y" : "N")}], Update [{(_notificationCharacteristic.CanUpdate ? "Y" : "N")}]");
                        // The handler is attached before StartUpdatesAsync, so updates sent as
                        // soon as the subscription starts already have a receiver.
                        _notificationCharacteristic.ValueUpdated += OnCharacteristicValueUpdated;
                        await _notificationCharacteristic.StartUpdatesAsync();
                    }
                }, "Start notifications", 5000);
            }
            catch (Exception ex)
            {
                // Failures anywhere in setup, including a missing service, are logged and not
                // rethrown, so the returned task does not tell callers whether notifications
                // started.
                Logger.Exception(nameof(StartNotificationsAsync), ex);
            }
        }

        /// <summary>
        /// Removes only the local event handler and clears the field. Calling it when nothing is
        /// subscribed does nothing.
        /// </summary>
        public virtual void StopNotifications()
        {
            if (_notificationCharacteristic == null)
            {
                return;
            }

            _notificationCharacteristic.ValueUpdated -= OnCharacteristicValueUpdated;
            _notificationCharacteristic = null;
        }

        /// <summary>
        /// Throws when the device does not offer the service; otherwise returns whatever the
        /// service's own characteristic lookup yields.
        /// </summary>
        protected async Task<ICharacteristic> GetCharacteristicAsync(Guid gattCharacteristicUuid)
        {
            var service = await _serviceProviderTask.Value;
            if (service == null)
            {
                throw new InvalidOperationException($"BLE error: The current BLE device does not support the GATT service {_gattServiceUuid}");
            }

            return await service.GetCharacteristicAsync(gattCharacteristicUuid);
        }

        protected ILogger Logger => Helpers.Logger.Current;

        private void CreateProviderTasks()
        {
            // Both lazies are rebuilt together, so a retry repeats the service lookup as well as
            // the characteristic lookup.
            _serviceProviderTask = new Lazy<Task<IService>>(() => _bleDevice.GetServiceAsync(_gattServiceUuid));
            _characteristicProviderTask = new Lazy<Task<ICharacteristic>>(() => GetCharacteristicAsync(_gattCharacteristicUuid));
        }

        private Task<ICharacteristic> GetCharacteristicAsync()
        {
            var task = _characteristicProviderTask.Value;
            // A task that is still running or has completed is reused. Only a faulted or cancelled
            // lookup is retried, and only once per call.
            if (task.IsFaulted || task.IsCanceled)
            {
                CreateProviderTasks();
                task = _characteristicProviderTask.Value;
            }
            return task;
        }

        private void OnCharacteristicValueUpdated(object sender, Plugin.BLE.Abstractions.EventArgs.CharacteristicUpdatedEventArgs e)
        {
            // Updates without a value are ignored. Because of the null-conditional invoke, Getter
            // is not called at all when no callback was supplied.
            if (e.Characteristic?.Value != null)
            {
                _notificationCallback?.Invoke(Getter(e.Characteristic.Value));
            }
        }

        private async Task<(bool isOk, T payload)> ReadCharacteristicAsync()
        {
            var success = false;

            var characteristic = await GetCharacteristicAsync();

            try
            {
                await characteristic.ReadAsync();
                success = true;
            }
            catch (Exception ex)
            {
                Logger.Exception("ReadAsync", ex);
                success = false;
            }

            // The value is decoded even when the read threw, so Getter sees whatever the
            // characteristic last held.
            var toReturn = (success, Getter(characteristic.Value));
            return toReturn;
        }

        public abstract T Getter(byte[] bytes);

        public abstract byte[] Setter(T value);
    }

}
