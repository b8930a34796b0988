/*
 * Sends text commands to a connected BLE device and turns its replies into results, both as
 * awaited values and as strings pushed to a single observer. Enable connects the shared
 * ProphesyBleDevice and subscribes to value updates on its output characteristic; each update goes
 * to the OutputParser, and the parsed outcome is reported as a "code:payload" string.
 * WriteCharacteristic writes to the input characteristic, creates or resets that same parser,
 * waits two seconds and then reads the parser's Result. The notification handler and the write
 * path therefore share the parser and the _parsedBleResult field. Notifications reach the parser
 * only after Enable has subscribed.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Syrovio.Xamarin.Core.Services.BLEDeviceService;
using Syrovio.Xamarin.Core.Services.Bytearray;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Exceptions;

namespace Syrovio.Xamarin.Core.Services.BleRequestService.Impl
{
    public class BleService : IBleService
    {
        /// <summary>
        /// Two-character status prefixes that go before the colon in observer messages;
        /// ResultNotAvailable and NoError share the value "00".
        /// </summary>
        private const string ResultNotAvailable = "00";
        private const string BleResultNotValid = "01";
        private const string Error = "02";
        private const string NoError = "00";
        private IObserver<string> _bleOutputObservable;
        private IOutputParser _outputParser;
        private ParsedBleResult _parsedBleResult;
        /// <summary>
        /// Guarded by _writeAndReadLock; true while one WriteCharacteristic call owns the write,
        /// wait and read sequence.
        /// </summary>
        private bool _writeAndReadCharacteristicBusy;
        private ICharacteristic _inputCharacteristic;
        private ICharacteristic _outputCharacteristic;
        private BleResult _result;
        private readonly object _writeAndReadLock = new object();
        /// <summary>
        /// Set by EnableOutputNotifications only when a device is connected, so Enable knows
        /// whether there is a subscription start to await.
        /// </summary>
        private Task _startUpdatesTask;

        public void AddObserver(IObserver<string> observer)
        {
            _bleOutputObservable = observer;
        }

        /// <summary>
        /// Enables the Prophesy Xamarin.Core.Services.BleRequestService.Impl.BleService.
        /// </summary>
        public async Task Enable()
        {
            // Cleared first so that a task left from an earlier Enable is not awaited again when
            // this connection yields no device.
            _startUpdatesTask = null;
            await ProphesyBleDevice.Instance.Connect();
            EnableOutputNotifications(ProphesyBleDevice.Instance.ConnectedDevice);
            if (_startUpdatesTask != null)
            {
                await _startUpdatesTask;
            }

        }

        private void EnableOutputNotifications(IDevice connectedDevice)
        {
            if (connectedDevice != null)
            {
                _outputCharacteristic = ProphesyBleDevice.Instance?.GetOutputCharacteristic();
                // Runs for each notification: it feeds the raw value to the parser and reports the
                // parser's current Result to the observer. Nothing is parsed while _outputParser
                // is still null, which stays so until the first WriteCharacteristic call creates
                // it.
                _outputCharacteristic.ValueUpdated += (o, args) =>
                {
                    _outputParser?.ParseOutputNotification(args.Characteristic.Value);
                    _parsedBleResult = _outputParser?.Result;
                    int errorCode;
                    if (_parsedBleResult != null)
                    {
                        if (_parsedBleResult.ResultReceived)
                        {
                            // Any code other than "00" counts as an error. TryParse reads the code
                            // as decimal and leaves errorCode at 0 when it fails, so code "05"
                            // sends "02:5" and code "0A" sends "02:0".
                            var result = !_parsedBleResult.Code.Equals("00");
                            bool codeIsInt = int.TryParse(_parsedBleResult.Code, out errorCode);
                            var bytearrayLines = _parsedBleResult.Bytearray.Lines?.ToArray();
                            var hexArray = new byte[0];

                            // Payload bytes are gathered only when the code parses as an integer;
                            // the lines' hex values are joined in line order.
                            if (codeIsInt && bytearrayLines != null)
                            {
                                bytearrayLines.ToList()
                                    .ForEach(item => hexArray = hexArray.Concat(item.GetHexValue()).ToArray());
                            }

                            _bleOutputObservable?.OnNext(result
                                ? $"{Error}:{errorCode}"
                                : $"{NoError}:{hexArray.CreateHexString()}");
                        }
                        else
                        {
                            // A null in the interpolation renders as nothing, so this sends "00:"
                            // and the branch below sends "01:".
                            _bleOutputObservable?.OnNext($"{ResultNotAvailable}:{null}");
                        }
                    }
                    else
                    {
                        _bleOutputObservable?.OnNext($"{BleResultNotValid}:{null}");
                    }
                };
                // Stored rather than awaited here so that Enable can await it after this
                // synchronous setup.
                _startUpdatesTask = _outputCharacteristic.StartUpdatesAsync();
            }
        }

        public async Task<BleResult> WriteCharacteristic(string inputData)
        {
            var result = new BleResult()
            {
                WriteSuccess = false,
                ReceiveSuccess = false,
                ReadData = null
            };

            // The body blocks on Wait calls and a fixed delay, so it runs as a separate task and
            // the caller only awaits its completion.
            return await Task.Factory.StartNew(() =>
              {
                      // Spins until this call can set the busy flag under the lock, polling every
                      // millisecond, so only one write-and-read cycle runs at a time across
                      // callers.
                      while (true)
                      {
                          lock (_writeAndReadLock)
                          {
                              if (!_writeAndReadCharacteristicBusy)
                              {
                                  _writeAndReadCharacteristicBusy = true;
                                  break;
                              }
                          }
                          Task.Delay(1).Wait();
                      }
                      // The finally block clears the flag even after the early return or an
                      // exception from WriteAsync, which releases any callers that are waiting.
                      try
                      {
                          CharacteristicResult characteristicResult = null;

                          if (_inputCharacteristic == null)
                          {
                              // Looked up once and cached, so later calls reuse it.
                              _inputCharacteristic = ProphesyBleDevice.Instance?.GetInputCharacteristic();
                          }

                          if (_inputCharacteristic == null)
                          {
                              // Without an input characteristic the call returns with both success
                              // flags false and no Error set.
                              return result;
                          }

                          _inputCharacteristic.WriteAsync(inputData.GetHexValueFromCommand()).Wait();
                          result.WriteSuccess = true;
                          // Created on first use, otherwise reset after the write, so the
                          // notifications for this command fill fresh state.
                          if (_outputParser == null)
                          {
                              _outputParser = new OutputParser();
                          }
                          else
                          {
                              _outputParser.Reset();
                          }

                          // Fixed two-second window for the reply notifications to arrive; the
                          // wait does not end early when the reply is complete.
                          Task.Delay(2000).Wait();

                          _parsedBleResult = _outputParser.Result;
                          if (_parsedBleResult.ResultReceived)
                          {
                              if (_parsedBleResult.Code.Equals(NoError))
                              {
                                  characteristicResult = _parsedBleResult.Bytearray;
                                  result.ReceiveSuccess = true;
                                  // Joins each line's PrintableString, in line order, into one
                                  // string.
                                  result.ReadData = characteristicResult.Lines.Aggregate("", (current, line) => current + line.PrintableString);
                              }
                              else
                              {
                                  result.ReceiveSuccess = false;
                                  result.Error = GetErrorFromErrorCode(_parsedBleResult.Code);
                              }
                          }
                          else
                          {
                              result.ReceiveSuccess = false;
                              result.Error = BleServiceErrors.ReceiveResultNotAvailable;
                          }
                      }
                      finally
                      {
                          lock (_writeAndReadLock)
                          {
                              _writeAndReadCharacteristicBusy = false;
                          }
                      }

                return result;
              }
            );
        }

        /// <summary>
        /// Maps a decimal code string to an error category by range. For example, "12" gives
        /// ReceiveDataError, "61" gives WriteLimitExceeded and "100" gives ReceiveTimeoutError.
        /// Codes below 11, codes from 80 to 99 and codes above 100 give ReceiveUnknownError, as
        /// does text that isn't a decimal integer, such as "1F".
        /// </summary>
        private BleServiceErrors GetErrorFromErrorCode(string errorCode)
        {
            int code;
            if (int.TryParse(errorCode, out code))
            {
                if (code >= 11 && code <= 31)
                {
                    return BleServiceErrors.ReceiveDataError;
                }
                if (code >= 32 && code <= 60)
                {
                    return BleServiceErrors.ReceiveMalFormatMessageError;
                }
                if (code >= 61 && code <= 62)
                {
                    return BleServiceErrors.WriteLimitExceeded;
                }
                if (code >= 63 && code <= 69)
                {
                    return BleServiceErrors.ReceiveInternalError;
                }
                if (code >= 70 && code <= 79)
                {
                    return BleServiceErrors.ReceiveWarningError;
                }
                if (code == 100)
                {
                    return BleServiceErrors.ReceiveTimeoutError;
                }
            }
            return BleServiceErrors.ReceiveUnknownError;
        }

        /// <summary>
        /// Reads the output characteristic directly instead of waiting for notifications and maps
        /// each byte to the char with the same code, so bytes 0x48 0x69 give "Hi". A null or empty
        /// read leaves ReceiveSuccess false, and WriteSuccess is not set here.
        /// </summary>
        public async Task<BleResult> ReadDataFromCharacteristic()
        {
            _result = new BleResult()
            {
                WriteSuccess = false,
                ReceiveSuccess = false,
                ReadData = null
            };

            var dataRead = await ProphesyBleDevice.Instance?.GetOutputCharacteristic().ReadAsync();
            if (dataRead != null && dataRead.Length > 0)
            {
                _result.ReceiveSuccess = true;
                _result.ReadData = dataRead.Aggregate("", (current, b) => current + (char)b);
            }
            else
            {
                _result.ReceiveSuccess = false;
            }

            return _result;
        }
    }
}
