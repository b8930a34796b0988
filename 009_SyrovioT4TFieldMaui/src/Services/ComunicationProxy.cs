/*
 * Forwards every reader property, call and event to the reader given to SetImplementation, so the
 * rest of the app holds one object while the active NFC or Bluetooth reader changes.
 * SetImplementation must run before any other member; until then each member dereferences a null
 * field and throws.
 */
using Microsoft.Maui.Controls;
using Syrovio.TFTBackend.NfcService.Contracts;
using Syrovio.TFTBackend.NfcService.NfcDataTypes;
using System;
using System.Threading.Tasks;

namespace Syrovio.T4TField.Maui.Services
{
    public class ComunicationProxy : INfcCommunication
    {
        /// <summary>
        /// Only set through SetImplementation, which rejects null, so once set it never becomes
        /// null again.
        /// </summary>
        private INfcCommunication _currentImplementation;

        public void SetImplementation(INfcCommunication implementation)
        {
            _currentImplementation = implementation ?? throw new ArgumentNullException(nameof(implementation));
        }

        public NfcReaderType ReaderType => _currentImplementation.ReaderType;
        public Syrovio.TFTBackend.BluetoothService.BluetoothDataTypes.RFIDReader RFIDReaderType
        {
            get => _currentImplementation.RFIDReaderType;
            set => _currentImplementation.RFIDReaderType = value;
        }
        public bool IsAvailable => _currentImplementation.IsAvailable;
        public bool IsEnabled => _currentImplementation.IsEnabled;
        public int RetryCount 
        { 
	        get => _currentImplementation.RetryCount;
			set => _currentImplementation.RetryCount = value;
        }
        /// <summary>
        /// Handlers attach straight to the reader active at the time; after SetImplementation swaps
        /// readers, earlier handlers stay on the old one and must be added again to hear the new
        /// one.
        /// </summary>
        public event EventHandler<EventArgs> AdapterConnected
        {
            add => _currentImplementation.AdapterConnected += value;
            remove => _currentImplementation.AdapterConnected -= value;
        }

        public event EventHandler<EventArgs> AdapterDisconnected
        {
            add => _currentImplementation.AdapterDisconnected += value;
            remove => _currentImplementation.AdapterDisconnected -= value;
        }

        public event EventHandler<string> TagDetected
        {
            add => _currentImplementation.TagDetected += value;
            remove => _currentImplementation.TagDetected -= value;
        }

        public event EventHandler<EventArgs> TagUndetected
        {
            add => _currentImplementation.TagUndetected += value;
            remove => _currentImplementation.TagUndetected -= value;
        }

        public bool CheckIfiOSError()
        {
            return _currentImplementation.CheckIfiOSError();
        }
        /// <summary>
        /// Passes the command and the reply through unchanged; the proxy adds no retry or error
        /// handling of its own.
        /// </summary>
        public ByteArray SendCommand(ByteArray command)
        {
            return _currentImplementation.SendCommand(command);
        }

        public bool Connect()
        {
            return _currentImplementation.Connect();
        }

        public void Disconnect()
        {
            _currentImplementation.Disconnect();
        }

        /// <summary>
        /// Returns the reader's own task, so awaiting it waits on that reader's detection.
        /// </summary>
        public Task DetectTag()
        {
            return _currentImplementation.DetectTag();
        }

        public void CancelReaderToken()
        {
            _currentImplementation.CancelReaderToken();  
        }
    }
}
