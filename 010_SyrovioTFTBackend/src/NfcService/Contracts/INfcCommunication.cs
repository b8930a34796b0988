/*
 * Declares a reader-independent channel in which SendCommand takes a ByteArray command and returns
 * a ByteArray. Alongside it are connect, tag detection, cancellation and an iOS error check, with
 * events for adapter and tag changes.
 */
using Syrovio.TFTBackend.BluetoothService.BluetoothDataTypes;
using Syrovio.TFTBackend.NfcService.NfcDataTypes;
using System;
using System.Threading.Tasks;

namespace Syrovio.TFTBackend.NfcService.Contracts
{
    public interface INfcCommunication
    {
        #region properties

        NfcReaderType ReaderType{ get; }

        RFIDReader RFIDReaderType { get; set; }

        bool IsAvailable { get; }
        bool IsEnabled { get; }
        int RetryCount { get; set; }

        #endregion properties

        #region methods

        ByteArray SendCommand(ByteArray command);

        bool Connect();

        void Disconnect();

        Task DetectTag();

        void CancelReaderToken();

        bool CheckIfiOSError();

        #endregion methods

        #region events

        event EventHandler<EventArgs> AdapterConnected;

        event EventHandler<EventArgs> AdapterDisconnected;

        /// <summary>
        /// TagDetected here carries a string, while IExtNfcReader declares TagDetected with
        /// EventArgs, so handlers for the two events have different signatures.
        /// </summary>
        event EventHandler<string> TagDetected;

        event EventHandler<EventArgs> TagUndetected;

        #endregion events
    }
}
