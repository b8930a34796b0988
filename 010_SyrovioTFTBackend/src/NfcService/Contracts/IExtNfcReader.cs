/*
 * Extends INfcReader with connection management for an external reader. It adds connect and
 * disconnect, async tag detection, a retry count and a cancel call, plus events for adapter
 * connection and tag detection changes.
 */
using Syrovio.TFTBackend.NfcService.NfcDataTypes;
using System;
using System.Threading.Tasks;

namespace Syrovio.TFTBackend.NfcService.Contracts
{
    public interface IExtNfcReader : INfcReader
    {
        bool Connected { get; }
        bool IsEnabled { get; }
        bool IsAvailable { get; }
        int RetryCount { get; set; }
        NfcReaderType ReaderType { get; }

        bool Connect();

        void Disconnect();

        Task DetectTag();

        event EventHandler<EventArgs> AdapterConnected;

        event EventHandler<EventArgs> AdapterDisconnected;

        event EventHandler<EventArgs> TagDetected;

        event EventHandler<EventArgs> TagUndetected;

        void CancelReaderToken();

        bool IsDeviceSupportedOnIos();
    }
}
