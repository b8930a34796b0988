/*
 * Reads and writes configuration parameters over BLE by picking the short, medium or long property
 * characteristic from the PropertyType in each parameter's metadata. Every read and write goes
 * onto the shared BleCommandQueue with a timeout, so it runs one at a time with other BLE
 * commands. A read writes a request package naming the topic and property, waits, then reads the
 * characteristic back. A long read loops over addressed packages until a stop condition is met. A
 * long write splits the data into addressed chunks and raises LongCharacteristicPackageSent after
 * each one. The parameter's IsUpdated flag works as a cache: GetAsync skips a parameter that is
 * already updated, and SetAsync clears the flag before writing and sets it again afterwards.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters;
using Plugin.BLE.Abstractions.Contracts;
using Prism.Events;
using Syrovio.Xamarin.Core.Events;
using Syrovio.Xamarin.Core.Utilities;

namespace Syrovio.Xamarin.Core.ControllerCommunication.BleParameterHandling
{
    public class PcsParameterHandler : GenericCharacteristicHandler<PcsParameter>, IPcsParameterHandler
    {
        public event EventHandler<PackageTransmissionEventArgs> LongCharacteristicPackageSent;
        public event EventHandler<PackageTransmissionEventArgs> LongCharacteristicPackageReceived;

        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// The base handler is bound to the configuration service and the short property
        /// characteristic. The medium and long characteristics are fetched on each call through
        /// GetCharacteristicAsync.
        /// </summary>
        public PcsParameterHandler(IDevice bleDevice, Action<PcsParameter> notificationCallback = null)
            : base(bleDevice, UuidRegistry.Gatt.Service.Configuration, UuidRegistry.Gatt.Characteristic.PropertyShort, notificationCallback)
        {
            // This is resolved once here, and SetAsync publishes through it after each completed
            // write.
            _eventAggregator = GetService<IEventAggregator>();
        }

        public override Task StartNotificationsAsync()
        {
            throw new NotImplementedException("Notifications not available for PrivateConfigurationServiceHandler");
        }

        public override void StopNotifications()
        {
            throw new NotImplementedException("Notifications not available for PrivateConfigurationServiceHandler");
        }

        public override PcsParameter Getter(byte[] bytes)
        {
            throw new NotImplementedException("Remove this. Do not call");
        }

        public override byte[] Setter(PcsParameter pcsParameter)
        {
            // The raw Data bytes are passed through unchanged as the payload.
            return pcsParameter.Data;
        }

        private void OnLongCharacteristicPackageReceived(PackageTransmissionEventArgs e)
        {
            LongCharacteristicPackageReceived?.Invoke(this, e);
        }

        private void OnLongCharacteristicPackageSent(PackageTransmissionEventArgs e)
        {
            LongCharacteristicPackageSent?.Invoke(this, e);
        }

        /// <summary>
        /// Fills the parameter through the non-generic overload and then returns its Value. When
        /// forceUpdate is false and the parameter is already updated, no BLE traffic happens.
        /// </summary>
        public async Task<T> GetAsync<T>(PcsParameter<T> parameter, bool forceUpdate = false)
        {
            await GetAsync(parameter, forceUpdate);
            return parameter.Value;
        }

        public async Task GetAsync(PcsParameter parameter, bool forceUpdate = false)
        {
            try
            {
                // A parameter already marked updated is not read again unless forceUpdate is true.
                if (!forceUpdate && parameter.IsUpdated)
                {
                    return;
                }

                var propertyType = parameter.ParameterMetaData.PropertyType;

                Func<PcsParameter, Task<byte[]>> readParameterAsync;
                switch (propertyType)
                {
                    case PropertyType.Short:
                        readParameterAsync = ReadShortAsync;
                        break;
                    case PropertyType.Medium:
                        readParameterAsync = ReadMediumAsync;
                        break;
                    case PropertyType.Long:
                        readParameterAsync = ReadLongAsync;
                        break;

                    // An unknown property type throws before anything is queued.
                    default:
                        throw new InvalidOperationException();
                }

                // The read is queued with a timeout of 5000. IsUpdated is set only if the read
                // completes without throwing.
                parameter.Data = await this.BleCommandQueue.EnqueueCommand(() => readParameterAsync(parameter), $"Read {propertyType}: {parameter}", 5000);
                parameter.IsUpdated = true;
            }
            catch (Exception)
            {
                throw;
            }
        }

        private async Task<byte[]> ReadShortAsync(PcsParameter parameter)
        {
            var readCharacteristic = await GetCharacteristicAsync(UuidRegistry.Gatt.Characteristic.PropertyShort);

            // The request carries the topic and property ids with SelectTopicForRead set, and the
            // device's answer is then taken from the same characteristic's Value.
            var readPropertyPackageData = CreateReadPackageData<ShortPropertyPackageData>(parameter);
            await WriteThenReadAsync(readCharacteristic, readPropertyPackageData);

            return new ShortPropertyPackageData(readCharacteristic.Value).Data;
        }

        private async Task<byte[]> ReadMediumAsync(PcsParameter parameter)
        {
            var readCharacteristic = await GetCharacteristicAsync(UuidRegistry.Gatt.Characteristic.PropertyMedium);

            var readPropertyPackageData = CreateReadPackageData<MediumPropertyPackageData>(parameter);
            await WriteThenReadAsync(readCharacteristic, readPropertyPackageData);
            var mediumPropertyPackageData = new MediumPropertyPackageData(readCharacteristic.Value);

            // For zero-terminated values the payload is cut before the first zero byte, so data 41
            // 42 00 00 gives 41 42. If no zero byte is found, the whole payload is returned.
            if (parameter.ParameterMetaData.StopCondition == StopCondition.ZeroTermination)
            {
                var zeroIndex = mediumPropertyPackageData.GetZeroIndex();
                if (zeroIndex != -1)
                {
                    return mediumPropertyPackageData.Data.Take(zeroIndex).ToArray();
                }
            }

            return mediumPropertyPackageData.Data;
        }

        private async Task<byte[]> ReadLongAsync(PcsParameter parameter)
        {
            var readCharacteristic = await GetCharacteristicAsync(UuidRegistry.Gatt.Characteristic.PropertyLong);

            var parameterMetaData = parameter.ParameterMetaData;
            var writePropertyPackageData = CreateReadPackageData<LongPropertyPackageData>(parameter);
            var parameterValue = new System.Collections.Generic.List<byte>();

            // i counts the packages requested so far.
            uint i = 0;
            while (true)
            {
                // Each request addresses the next chunk. With a PackageSize of 16, requests go to
                // addresses 0, 16, 32 and so on.
                writePropertyPackageData.Address = i * parameter.ParameterMetaData.PackageSize;
                await WriteThenReadAsync(readCharacteristic, writePropertyPackageData);

                var longPropertyPackageData = new LongPropertyPackageData(readCharacteristic.Value, writePropertyPackageData.PackageSize);
                // A package reported as not implemented ends the loop, and whatever was collected
                // up to then is returned, which may be nothing.
                if (!longPropertyPackageData.IsImplemented)
                {
                    break;
                }

                // The first zero byte ends the value and stops further requests.
                if (parameterMetaData.StopCondition == StopCondition.ZeroTermination)
                {
                    var zeroIndex = longPropertyPackageData.GetZeroIndex();
                    if (zeroIndex != -1)
                    {
                        parameterValue.AddRange(longPropertyPackageData.Data.Take(zeroIndex));
                        break;
                    }
                }

                parameterValue.AddRange(longPropertyPackageData.Data);

                // This is the loop's third exit. Without it the loop keeps requesting packages at
                // higher addresses.
                if (longPropertyPackageData.IsLastPacket)
                {
                    break;
                }
                i++;
            }

            return parameterValue.ToArray();
        }

        /// <summary>
        /// After this returns, the caller reads the reply from characteristic.Value. The delay of
        /// DelayTimeBeforeRead sits between the request and the read.
        /// </summary>
        private static async Task WriteThenReadAsync(ICharacteristic characteristic, PropertyPackageData writePropertyPackageData)
        {
            await characteristic.WriteAsync(writePropertyPackageData);
            await Task.Delay(DelayTimeBeforeRead);

            await characteristic.ReadAsync();
        }

        private static T CreateReadPackageData<T>(PcsParameter parameter) where T : PropertyPackageData, new()
        {
            var parameterMetaData = parameter.ParameterMetaData;

            var readPropertyPackageData = new T
            {
                TopicId = parameterMetaData.TopicId,
                PropertyId = parameterMetaData.PropertyId,
                SelectTopicForRead = true
            };

            // Only long packages carry a PackageSize, which the device uses to size each addressed
            // chunk.
            if (typeof(T) == typeof(LongPropertyPackageData))
                readPropertyPackageData.PackageSize = parameterMetaData.PackageSize;

            return readPropertyPackageData;
        }
        
        /// <summary>
        /// Assigns the value first, so the write sends the parameter's data as it stands after that
        /// assignment.
        /// </summary>
        public Task<bool> SetAsync<T>(PcsParameter<T> parameter, T value)
        {
            parameter.Value = value;
            return SetAsync(parameter);
        }

        public override async Task<bool> SetAsync(PcsParameter parameter, CancellationToken cancellationToken = default)
        {
            Func<PcsParameter, Task> writeParameterAsync;
            // The default timeout applies to short and medium writes, and long writes raise it.
            var timeout = 5000;

            var propertyType = parameter.ParameterMetaData.PropertyType;
            switch (propertyType)
            {
                case PropertyType.Short:
                    writeParameterAsync = WriteShortAsync;
                    break;

                case PropertyType.Medium:
                    writeParameterAsync = WriteMediumAsync;
                    break;

                case PropertyType.Long:
                    // The lambda captures cancellationToken so that a long write can stop between
                    // packages. Short and medium writes do not take the token.
                    writeParameterAsync = async p => await WriteLongAsync(p, cancellationToken);
                    timeout = 2400 * 1000; // 40 Minutes for a 300KB Firmware
                    break;

                default:
                    throw new InvalidOperationException();
            }

            // If the queued write throws, the parameter stays marked as not updated, so the next
            // GetAsync reads it from the device again.
            parameter.IsUpdated = false;
            await this.BleCommandQueue.EnqueueCommand(async () =>
            {
                await writeParameterAsync(parameter);
            }, $"Write {propertyType}: {parameter}", timeout);
            parameter.IsUpdated = true;


            // Subscribers are told of the new value only after the write has completed. A failure
            // surfaces as an exception, so the method returns true whenever it returns at all.
            _eventAggregator.GetEvent<ConfigurationParameterSetEvent>().Publish(parameter);

            return true;
        }

        private async Task WriteShortAsync(PcsParameter parameter)
        {
            var writeCharacteristic = await GetCharacteristicAsync(UuidRegistry.Gatt.Characteristic.PropertyShort);
            var writePropertyPackageData = CreateWritePackageData<ShortPropertyPackageData>(parameter);
            // This is a single write with no read-back.
            await writeCharacteristic.WriteAsync(writePropertyPackageData);
        }

        private async Task WriteMediumAsync(PcsParameter parameter)
        {
            var writeCharacteristic = await GetCharacteristicAsync(UuidRegistry.Gatt.Characteristic.PropertyMedium);

            var writePropertyPackageData = CreateWritePackageData<MediumPropertyPackageData>(parameter);
            if (parameter.ParameterMetaData.StopCondition == StopCondition.ZeroTermination)
            {
                // One zero byte is appended as the terminator, so 41 42 becomes 41 42 00.
                writePropertyPackageData.Data = parameter.Data.Concat(new byte[1]).ToArray();
            }

            await writeCharacteristic.WriteAsync(writePropertyPackageData);
        }

        private async Task WriteLongAsync(PcsParameter parameter, CancellationToken cancellationToken)
        {
            var writeCharacteristic = await GetCharacteristicAsync(UuidRegistry.Gatt.Characteristic.PropertyLong);
            // The Data set here holds the full payload, but the loop below replaces it with one
            // chunk per package.
            var writePropertyPackageData = CreateWritePackageData<LongPropertyPackageData>(parameter);

            // IMPORTANT when writing a zero terminated string.
            // Never check for null or empty because this is done on the device firmware.
            // This could mean the "zero sent" is lost and a pending command could be affected.
            uint totalDataToSendSize = 0;
            // With zero termination, even empty data sends one package holding a single zero byte.
            // Without it, empty data sends no package at all.
            var totalDataToSend = parameter.ParameterMetaData.StopCondition == StopCondition.ZeroTermination
                                    ? parameter.Data.Concat(new byte[1]).ToArray()
                                    : parameter.Data;
            var totalDataToBeSendSize = totalDataToSend.Length;

            uint i = 0;
            // Example with 40 bytes and a PackageSize of 16: packages go to addresses 0, 16 and 32
            // with sizes 16, 16 and 8. totalDataToSendSize grows 16, 32, 40, and the remaining
            // count falls to 0, which ends the loop.
            while (totalDataToBeSendSize > 0)
            {
                // Cancellation is checked once per package before it is built, so a package
                // already started is still written.
                if (cancellationToken.IsCancellationRequested)
                    throw new TaskCanceledException("Canceled long write");

                writePropertyPackageData.Address = i * parameter.ParameterMetaData.PackageSize;
                writePropertyPackageData.PackageSize = (byte)Math.Min(parameter.ParameterMetaData.PackageSize, totalDataToBeSendSize);
                // totalDataToSendSize is the offset already sent, so each chunk starts where the
                // previous one ended.
                writePropertyPackageData.Data = totalDataToSend.Skip((int)totalDataToSendSize).Take(writePropertyPackageData.PackageSize).ToArray();

                totalDataToSendSize += (uint)writePropertyPackageData.Data.Length;
                totalDataToBeSendSize -= writePropertyPackageData.Data.Length;
                writePropertyPackageData.IsLastPacket = totalDataToBeSendSize > 0;

                await writeCharacteristic.WriteAsync(writePropertyPackageData);
                // The arguments report the full payload length, the cumulative bytes sent and this
                // package's size, which is enough for progress display.
                OnLongCharacteristicPackageSent(new PackageTransmissionEventArgs(TransmissionError.NoError, (uint)totalDataToSend.Length, totalDataToSendSize, (uint)writePropertyPackageData.Data.Length));
                // There is a pause between packages. Cancelling during this wait also throws.
                await Task.Delay(60, cancellationToken);

                i++;
            }
        }

        private static T CreateWritePackageData<T>(PcsParameter parameter) where T : PropertyPackageData, new()
        {
            var parameterMetaData = parameter.ParameterMetaData;
            // ChangeValue marks the package as a write, and Data starts as the parameter's full
            // payload.
            var writePropertyPackageData = new T
            {
                TopicId = parameterMetaData.TopicId,
                PropertyId = parameterMetaData.PropertyId,
                ChangeValue = true,
                Data = parameter.Data
            };

            return writePropertyPackageData;
        }
    }
}
