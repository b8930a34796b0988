/*
 * Base class for reading, writing and subscribing to one GATT characteristic of a BLE device;
 * subclasses only convert between bytes and T through Getter and Setter. Every read, write and
 * notification start goes through the IBleCommandQueue resolved from Mvx, with a label and a
 * timeout value of 5000. Service and characteristic lookups are cached in lazy tasks, so the first
 * operation discovers them and later ones reuse the result. Device notifications are converted by
 * Getter and handed to the optional callback.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Syrovio.Xamarin.Core.Common.Services;
using Syrovio.Xamarin.Core.Contracts;
using Plugin.BLE.Abstractions.Extensions;
using MvvmCross.Platform;
using Syrovio.Xamarin.Core.Common.Contracts;

namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameterHandling
{
    public abstract class GenericCharacteristicHandler<T> : ICharacteristicHandler<T>
    {
        public static int DelayTimeBeforeRead = 200;

        protected readonly IBleCommandQueue BleCommandQueue;

        /// <summary>
        /// These cache the discovery tasks, so all operations share one lookup; CreateProviderTasks
        /// replaces both together.
        /// </summary>
        private Lazy<Task<ICharacteristic>> _characteristicProviderTask;
        private Lazy<Task<IService>> _serviceProviderTask;
        private readonly IDevice _bleDevice;

        private readonly Action<T> _notificationCallback;
        private readonly Guid _gattServiceUuid;

        private readonly Guid _gattCharacteristicUuid;
        /// <summary>
        /// Holds the characteristic that ValueUpdated is subscribed on, so StopNotifications can
        /// detach from the same instance.
        /// </summary>
        private ICharacteristic _notificationCharacteristic;

        protected GenericCharacteristicHandler(IDevice bleDevice, Guid gattServiceUuid, Guid gattCharacteristicUuid,
            Action<T> notificationCallback = null)
        {
            // Resolved through the Mvx container during construction, so IBleCommandQueue must be
            // registered before any handler is created.
            BleCommandQueue = GetService<IBleCommandQueue>();

            _gattServiceUuid = gattServiceUuid;
            _gattCharacteristicUuid = gattCharacteristicUuid;
            _notificationCallback = notificationCallback;
            _bleDevice = bleDevice;

            CreateProviderTasks();
        }

        protected TService GetService<TService>() where TService : class
        {
            return Mvx.Resolve<TService>();
        }

        public abstract T Getter(byte[] bytes);

        public abstract byte[] Setter(T value);

        public virtual Task<T> GetAsync()
        {
            // The read and the conversion run inside the queued command, so Getter sees the value
            // from this read and not one changed by another queued operation.
            return BleCommandQueue.EnqueueCommand(async () =>
            {
                var characteristicProvider = await GetCharacteristicAsync();

                await characteristicProvider.ReadAsync();
                return Getter(characteristicProvider.Value);
            }, "Read Value", 5000);
        }

        public virtual Task<bool> SetAsync(T value, CancellationToken cancellationToken = default(CancellationToken))
        {
            return BleCommandQueue.EnqueueCommand(async () =>
            {
                var characteristic = await GetCharacteristicAsync();

                // Setter runs inside the queued command, so a conversion exception surfaces
                // through the returned task.
                var bytes = Setter(value);
                var result = await characteristic.WriteAsync(bytes);
                Logger.Debug($"Wrote value: {bytes.ToHexString()}");
                return result;
            }, "Write Value", 5000);
        }

        public virtual async Task StartNotificationsAsync()
        {
            try
            {
                // Detaching first keeps repeated calls from attaching the handler twice; it also
                // clears the cached characteristic, so the lookup below runs again.
                StopNotifications();

                await BleCommandQueue.EnqueueCommand(async () =>
                {
                    if (_notificationCharacteristic == null)
                    {
                        _notificationCharacteristic = await GetCharacteristicAsync();
                        Logger.Debug($"Characteristic can Read: {_notificationCharacteristic.CanRead}");
                        Logger.Debug($"Characteristic can Write: {_notificationCharacteristic.CanWrite}");
                        Logger.Debug($"Characteristic can Update: {_notificationCharacteristic.CanUpdate}");
                    }

                    _notificationCharacteristic.ValueUpdated += OnCharacteristicValueUpdated;
                    await _notificationCharacteristic.StartUpdatesAsync();
                }, "Start notifications", 5000);
            }
            catch (Exception ex)
            {
                // Failures, including a missing service, are only logged; callers cannot tell that
                // notifications did not start.
                Logger.Exception(nameof(StartNotificationsAsync), ex);
            }
        }

        public virtual void StopNotifications()
        {
            if (_notificationCharacteristic == null)
                return;

            _notificationCharacteristic.ValueUpdated -= OnCharacteristicValueUpdated;
            _notificationCharacteristic = null;
        }

        private void CreateProviderTasks()
        {
            _serviceProviderTask = new Lazy<Task<IService>>(() => _bleDevice.GetServiceAsync(_gattServiceUuid));
            _characteristicProviderTask = new Lazy<Task<ICharacteristic>>(() => GetCharacteristicAsync(_gattCharacteristicUuid));
        }

        private Task<ICharacteristic> GetCharacteristicAsync()
        {
            // If lookup failed earlier, both lazies are rebuilt here, so the next call retries
            // discovery instead of returning the same faulted task forever.
            var task = _characteristicProviderTask.Value;
            if (task.IsFaulted || task.IsCanceled)
            {
                CreateProviderTasks();
                task = _characteristicProviderTask.Value;
            }
            return task;
        }

        protected async Task<ICharacteristic> GetCharacteristicAsync(Guid gattCharacteristicUuid)
        {
            var service = await _serviceProviderTask.Value;

            // A null service means the device lacks the configured GATT service; this throws,
            // which faults the cached task and triggers a retry next time.
            if (service == null)
            {
                throw new InvalidOperationException(
                    $"BLE error: The current BLE device does not support the GATT service {_gattServiceUuid}"
                    );
            }

            return await service.GetCharacteristicAsync(gattCharacteristicUuid);
        }
        private void OnCharacteristicValueUpdated(object sender, CharacteristicUpdatedEventArgs e)
        {
            // Updates with a null characteristic or value are ignored. When no callback was
            // supplied the value is not converted.
            if (e.Characteristic?.Value != null)
            {
                _notificationCallback?.Invoke(Getter(e.Characteristic.Value));
            }
        }

        protected ILogger Logger => Syrovio.Xamarin.Core.Common.Services.Logger.Current;
    }
}
