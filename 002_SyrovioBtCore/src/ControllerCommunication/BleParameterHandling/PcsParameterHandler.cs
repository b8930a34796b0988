/*
 * Reads and writes configuration parameters over BLE through three characteristics, one for each
 * property type: short, medium and long. GetAsync and SetAsync pick a routine by type and run it
 * through BleCommandQueue with a timeout. A read writes a request package, then polls the same
 * characteristic until its status bytes confirm the reply. Long values are split into fixed-size
 * packets addressed by byte offset. A successful read stores the bytes in parameter.Data and marks
 * the parameter updated, so later reads that are not forced skip the device; notifications and
 * Getter throw.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.Utils;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Prism.Events;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling
{
    public class PcsParameterHandler : GenericCharacteristicHandler<PcsParameter>, IPcsParameterHandler
    {
        private readonly IEventAggregator _eventAggregator;

        public PcsParameterHandler(IDevice bleDevice, Action<PcsParameter> notificationCallback = null) : base(bleDevice,
            UuidRegistry.Gatt.Service.Configuration, UuidRegistry.Gatt.Characteristic.PropertyShort,
            notificationCallback)
        {
            _eventAggregator = ServiceUtils.GetService<IEventAggregator>();
        }

        /// <summary>
        /// Raised by WriteLongAsync after each packet is written successfully.
        /// </summary>
        public event EventHandler<PackageTransmissionEventArgs> LongCharacteristicPackageSent;
        public event EventHandler<PackageTransmissionEventArgs> LongCharacteristicPackageReceived;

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

        /// <summary>
        /// The write payload is the parameter's raw Data bytes, with no conversion.
        /// </summary>
        public override byte[] Setter(PcsParameter pcsParameter)
        {
            return pcsParameter.Data;
        }

        /// <summary>
        /// The delegate is copied to a local first, so a subscriber removed between the null check
        /// and the call cannot cause a null reference.
        /// </summary>
        private void OnLongCharacteristicPackageReceived(PackageTransmissionEventArgs e)
        {
            var handler = LongCharacteristicPackageReceived;
            handler?.Invoke(this, e);
        }

        private void OnLongCharacteristicPackageSent(PackageTransmissionEventArgs e)
        {
            var handler = LongCharacteristicPackageSent;
            handler?.Invoke(this, e);
        }

        /// <summary>
        /// Value is read only after the untyped read has finished, so on success it is taken after
        /// Data has been replaced.
        /// </summary>
        public async Task<(bool success, T)> GetAsync<T>(PcsParameter<T> parameter, bool forceUpdate = false)
        {
            return (await GetAsync((PcsParameter)parameter, forceUpdate), parameter.Value);
        }

        public async Task<bool> GetAsync(PcsParameter parameter, bool forceUpdate = false)
        {
            try
            {
                // Cache shortcut: a parameter already marked updated returns true without any BLE
                // traffic unless forceUpdate is set.
                if (!forceUpdate && parameter.IsUpdated)
                {
                    return true;
                }

                var propertyType = parameter.ParameterMetaData.PropertyType;
                Func<PcsParameter, Task<(bool, byte[])>> readParameterAsync;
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
                    default:
                        // An unknown property type throws here, but the catch below turns that
                        // into a plain false.
                        throw new InvalidOperationException();
                }

                // The read runs through the shared command queue with a 5000 ms limit and a
                // description built from the type and the parameter.
                var (readSucceeded, readData) = await BleCommandQueue.EnqueueCommand(
                    () => readParameterAsync(parameter), $"Read {propertyType}: {parameter}", 5000);
                if (readSucceeded)
                {
                    // Data and IsUpdated change only on success, so a failed read keeps the old
                    // value and the old flag.
                    parameter.Data = readData;
                    parameter.IsUpdated = true;
                }

                return readSucceeded;
            }
            catch (Exception)
            {
                // Any exception, from the queue or from the read itself, is reported as false.
                return false;
            }
        }

        /// <summary>
        /// Sends one read request and waits for confirmation. The reply is parsed from
        /// characteristic.Value even when the read failed, and the success flag is returned
        /// alongside it.
        /// </summary>
        private async Task<(bool, byte[])> ReadShortAsync(PcsParameter parameter)
        {
            var characteristic =
                await GetCharacteristicAsync(UuidRegistry.Gatt.Characteristic.PropertyShort);

            var writePropertyPackageData = CreateReadPackageData<ShortPropertyPackageData>(parameter);
            var readSucceeded = await WriteThenReadAsync(characteristic, writePropertyPackageData);

            var readPackageData = new ShortPropertyPackageData(characteristic.Value);
            return (readSucceeded, readPackageData.Data);
        }

        private async Task<(bool, byte[])> ReadMediumAsync(PcsParameter parameter)
        {
            var readSucceeded = false;

            var characteristic =
                await GetCharacteristicAsync(UuidRegistry.Gatt.Characteristic.PropertyMedium);
            var writePropertyPackageData = CreateReadPackageData<MediumPropertyPackageData>(parameter);

            readSucceeded = await WriteThenReadAsync(characteristic, writePropertyPackageData);

            var readPackageData = new MediumPropertyPackageData(characteristic.Value);
            // For zero-terminated values only the bytes before the index from GetZeroIndex are
            // kept; index 2 keeps the first two bytes. A result of -1 keeps the whole payload.
            if (parameter.ParameterMetaData.StopCondition == StopConditions.ZeroDetected)
            {
                var zeroIndex = readPackageData.GetZeroIndex();
                if (zeroIndex != -1)
                {
                    return (readSucceeded, readPackageData.Data.Take(zeroIndex).ToArray());
                }
            }

            return (readSucceeded, readPackageData.Data);
        }

        /// <summary>
        /// Requests a long value packet by packet and joins the payloads. It stops on a failed
        /// read, a packet that is not implemented, a zero terminator or a packet flagged as last.
        /// The success flag of the final attempt is returned, so a failure after some packets
        /// returns false together with the bytes gathered so far.
        /// </summary>
        private async Task<(bool, byte[])> ReadLongAsync(PcsParameter parameter)
        {
            var readSucceeded = false;

            var characteristic =
                await GetCharacteristicAsync(UuidRegistry.Gatt.Characteristic.PropertyLong);
            var writePropertyPackageData = CreateReadPackageData<LongPropertyPackageData>(parameter);

            var parameterValue = new System.Collections.Generic.List<byte>();
            // The loop has no bound of its own and ends only through the breaks below.
            for (uint packetNumber = 00; true; packetNumber++)
            {
                // The offset is the packet index times the package size; a PackageSize of 16
                // requests offsets 0, 16, 32 and so on.
                writePropertyPackageData.Address = packetNumber * parameter.ParameterMetaData.PackageSize;

                readSucceeded = await WriteThenReadAsync(characteristic, writePropertyPackageData);

                var readPackageData = new LongPropertyPackageData(characteristic.Value,
                    writePropertyPackageData.PackageSize);

                if (!readSucceeded || !readPackageData.IsImplemented)
                {
                    break;
                }

                if (parameter.ParameterMetaData.StopCondition == StopConditions.ZeroDetected)
                {
                    var zeroIndex = readPackageData.GetZeroIndex();
                    if (zeroIndex != -1)
                    {
                        parameterValue.AddRange(readPackageData.Data.Take(zeroIndex));
                        break;
                    }
                }

                parameterValue.AddRange(readPackageData.Data);
                if (readPackageData.IsLastPacket)
                {
                    break;
                }
            }

            return (readSucceeded, parameterValue.ToArray());
        }

        /// <summary>
        /// Polls every 70 ms while the characteristic is readable. It stops when a reply echoes the
        /// first two request bytes, has bit 0x02 of byte 2 set and has bit 0x04 clear, or when 2000
        /// ms have passed since entry. Any exception, such as a reply shorter than three bytes, is
        /// logged to the console and gives false.
        /// </summary>
        private static async Task<bool> ReadCharacteristic(ICharacteristic characteristic,
            PropertyPackageData writePropertyPackageData)
        {
            try
            {
                int timeOut = 2000;
                bool isDataOk = false;
                bool statusRegisterValueOk;
                bool isStatusSuccessful = false;
                bool isMessageInProgress = false;
                DateTime writeTime = DateTime.Now;
                bool isInTimeOut = false;

                while (!isDataOk && !isInTimeOut)
                {
	               await Task.Delay(70);
                    if (characteristic.CanRead)
                    {
                       var returnValue = await characteristic.ReadAsync();
                       statusRegisterValueOk = ((characteristic.Value[0] == writePropertyPackageData.Buffer[0]) &&
                                      (characteristic.Value[1] == writePropertyPackageData.Buffer[1]));
                       isStatusSuccessful = ((characteristic.Value[2] & 0x02) == 0x02);
                       isMessageInProgress = ((characteristic.Value[2] & 0x04) == 0x00);
                       isDataOk = statusRegisterValueOk & isStatusSuccessful & isMessageInProgress;
                       // The deadline is checked after the read, so a reply that arrives just at
                       // the limit still counts.
                       isInTimeOut = ((DateTime.Now - writeTime).TotalMilliseconds >= timeOut);
                    }
					
				}
                return isDataOk;
            }
            catch (Exception ex)
            { 
                System.Console.WriteLine($"ERROR in ReadCharacteristic {characteristic.Name}: \n" + ex);
				return false;
            }
        }

        /// <summary>
        /// Writes the request with a 1000 ms retry window, then polls for the confirmed reply. The
        /// read is skipped entirely if the write never succeeds.
        /// </summary>
        private static async Task<bool> WriteThenReadAsync(ICharacteristic characteristic,
            PropertyPackageData writePropertyPackageData)
        {
            var writeSucceeded = await WriteCharacteristic(characteristic, writePropertyPackageData, 1000);
            if (!writeSucceeded)
            {
                Helpers.Logger.Current.Debug("WriteCharacteristic failed. Giving up...");
                return false;
            }

            return await ReadCharacteristic(characteristic, writePropertyPackageData);
        }

        /// <summary>
        /// Builds a read request from the parameter's topic and property ids and its current Data,
        /// with SelectTopicForRead set. Only long packages get PackageSize, which ReadLongAsync
        /// needs to parse replies; other types keep their default.
        /// </summary>
        private static T CreateReadPackageData<T>(PcsParameter parameter) where T : PropertyPackageData, new()
        {
            var parameterMetaData = parameter.ParameterMetaData;

            var writePropertyPackageData = new T() {
                TopicId = parameterMetaData.TopicId,
                PropertyId = parameterMetaData.PropertyId,
                SelectTopicForRead = true,
                Data = parameter.Data
            };

            if (typeof(T) == typeof(LongPropertyPackageData))
            {
                writePropertyPackageData.PackageSize = parameterMetaData.PackageSize;
            }

            return writePropertyPackageData;
        }

        /// <summary>
        /// Value is assigned before writing, so the parameter holds the new value even if the write
        /// fails.
        /// </summary>
        public Task<bool> SetAsync<T>(PcsParameter<T> parameter, T value)
        {
            parameter.Value = value;
            return SetAsync(parameter);
        }

        /// <summary>
        /// Chooses a writer by property type. Only long writes receive the cancellation token, and
        /// they get a 40-minute queue limit because they send many packets with a 60 ms pause after
        /// each one.
        /// </summary>
        public override async Task<bool> SetAsync(PcsParameter parameter, CancellationToken cancellationToken = default)
        {
            var writeSucceeded = false;
            var timeOutMs = 5000;

            var propertyType = parameter.ParameterMetaData.PropertyType;
            Func<PcsParameter, Task<bool>> writeParameterAsync;
            switch (propertyType)
            {
                case PropertyType.Short:
                    writeParameterAsync = WriteShortAsync;
                    break;
                case PropertyType.Medium:
                    writeParameterAsync = WriteMediumAsync;
                    break;
                case PropertyType.Long:
                    writeParameterAsync = p => WriteLongAsync(p, cancellationToken);
                    timeOutMs = 40 * 1000 * 60; // 40 minutes
                    break;
                default:
                    throw new InvalidOperationException();
            }

            writeSucceeded = await BleCommandQueue.EnqueueCommand(async () => await writeParameterAsync(parameter),
            $"Write {propertyType}: {parameter}", timeOutMs);
            if (writeSucceeded)
            {
                // On failure IsUpdated is left as it was, not cleared.
                parameter.IsUpdated = true;
            }

            return writeSucceeded;
        }

        /// <summary>
        /// A single package write, retried for up to 1000 ms. Unlike a read, there is no status
        /// readback.
        /// </summary>
        private async Task<bool> WriteShortAsync(PcsParameter parameter)
        {
            var characteristic = await GetCharacteristicAsync(UuidRegistry.Gatt.Characteristic.PropertyShort);

            var writePackageData = CreateWritePackageData<ShortPropertyPackageData>(parameter);

            return await WriteCharacteristic(characteristic, writePackageData, 1000);
        }

        private async Task<bool> WriteMediumAsync(PcsParameter parameter)
        {
            var characteristic =
                await GetCharacteristicAsync(UuidRegistry.Gatt.Characteristic.PropertyMedium);

            if (parameter.WithoutResponse)
            {
                // The write type is set on the characteristic object and is not reset here, so it
                // stays set for later writes through the same object.
                characteristic.WriteType = CharacteristicWriteType.WithoutResponse;
            }

            var writePackageData = CreateWritePackageData<MediumPropertyPackageData>(parameter);

            if (parameter.ParameterMetaData.StopCondition == StopConditions.ZeroDetected)
            {
                // Zero-terminated values get a trailing 0x00 byte in the package only;
                // parameter.Data itself is not changed.
                writePackageData.Data = parameter.Data.Concat(new byte[] {0x00}).ToArray();
            }

            return await WriteCharacteristic(characteristic, writePackageData, 1000);
        }

        /// <summary>
        /// Splits the payload into packets of at most PackageSize bytes at increasing offsets. For
        /// 40 bytes and a PackageSize of 16, it sends 16, 16 and 8 bytes at offsets 0, 16 and 32.
        /// It returns false at the first packet whose write fails, and true once all bytes are
        /// sent.
        /// </summary>
        private async Task<bool> WriteLongAsync(PcsParameter parameter, CancellationToken cancellationToken)
        {
            var characteristic =
                await GetCharacteristicAsync(UuidRegistry.Gatt.Characteristic.PropertyLong);

            var propertyPackageData = CreateWritePackageData<LongPropertyPackageData>(parameter);

            //add additional \0 char to the end if stop condition is zero
            var totalDataToSend = parameter.ParameterMetaData.StopCondition == StopConditions.ZeroDetected
                ? parameter.Data.Concat(new byte[] {0x00}).ToArray()
                : parameter.Data;

            uint totalDataSentSize = 0;
            var totalDataToBeSendSize = totalDataToSend.Length;

            // The loop runs while bytes remain; empty data sends nothing and returns true.
            for (uint i = 0; totalDataToBeSendSize > 0; i++)
            {
                // Cancellation is checked before each packet, and the delay below also throws once
                // the token is cancelled.
                if (cancellationToken.IsCancellationRequested)
                {
                    throw new TaskCanceledException("Canceled long write");
                }
                //calculate packageSize
                propertyPackageData.Address = i * parameter.ParameterMetaData.PackageSize;
                propertyPackageData.PackageSize =
                    (byte) Math.Min(parameter.ParameterMetaData.PackageSize, totalDataToBeSendSize);
                propertyPackageData.Data = totalDataToSend.Skip((int) totalDataSentSize)
                    .Take(propertyPackageData.PackageSize).ToArray();

                totalDataSentSize += (uint) propertyPackageData.Data.Length;
                totalDataToBeSendSize -= propertyPackageData.Data.Length;
                // IsLastPacket is set to whether bytes remain after this packet, so in the 40-byte
                // example it is true, true, false.
                propertyPackageData.IsLastPacket = totalDataToBeSendSize > 0;

                if (!await WriteCharacteristic(characteristic, propertyPackageData, 1000))
                {
                    return false;
                }

                // Reports the whole length, the running total and this packet's length; in the
                // example the running totals are 16, 32 and 40.
                var eventArgs = new PackageTransmissionEventArgs(TransmissionError.NoError,
                    (uint) totalDataToSend.Length, totalDataSentSize, (uint) propertyPackageData.Data.Length);
                OnLongCharacteristicPackageSent(eventArgs);

                await Task.Delay(60, cancellationToken);
            }

            return true;
        }

        /// <summary>
        /// Builds a write package with ChangeValue set in place of SelectTopicForRead. PackageSize
        /// is not set here; WriteLongAsync sets it for each packet.
        /// </summary>
        private static T CreateWritePackageData<T>(PcsParameter parameter) where T : PropertyPackageData, new()
        {
            var parameterMetaData = parameter.ParameterMetaData;

            var writePackageData = new T() {
                TopicId = parameterMetaData.TopicId,
                PropertyId = parameterMetaData.PropertyId,
                ChangeValue = true,
                Data = parameter.Data
            };

            return writePackageData;
        }

        /// <summary>
        /// One write attempt. The package goes through its explicit byte[] conversion, and any
        /// exception is logged to the console and reported as false.
        /// </summary>
        private static async Task<bool> WriteCharacteristic(ICharacteristic characteristic,
            PropertyPackageData writePropertyPackageData)
        {
            var returnValue = false;
            try
            {
                returnValue = await characteristic.WriteAsync((byte[]) writePropertyPackageData);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine($"ERROR in WriteCharacteristic {characteristic.Name} - {ex}");
                return false;
            }

            return returnValue;
        }

        /// <summary>
        /// Checks CanWrite first, then repeats single writes every 70 ms until one returns true or
        /// timeOutMs has passed since the start. The deadline is checked only between attempts, so
        /// the last attempt can finish after it.
        /// </summary>
        private static async Task<bool> WriteCharacteristic(ICharacteristic characteristic,
            PropertyPackageData writePropertyPackageData, int timeOutMs)
        {
            bool isStatusSuccess = false;

            if (!characteristic.CanWrite)
            {
                Helpers.Logger.Current.Debug("Characteristic is NOT writable");
                return false;
            }
            var writeTime = DateTime.Now;

            while (!isStatusSuccess && (DateTime.Now - writeTime).TotalMilliseconds < timeOutMs)
            {
                isStatusSuccess = await WriteCharacteristic(characteristic, writePropertyPackageData);
                if (!isStatusSuccess)
                {
                    Helpers.Logger.Current.Debug($"WriteCharacteristic failed. Next attempt in {70} Ms");
                    await Task.Delay(70);
                }
            }

            return isStatusSuccess;
        }
    }
}
