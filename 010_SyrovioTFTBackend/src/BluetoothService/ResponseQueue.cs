using System.Collections.Generic;
using Syrovio.TFTBackend.BluetoothService.Contracts;
using Syrovio.TFTBackend.BluetoothService.RFIDReader;
using Syrovio.TFTBackend.NfcService.NfcDataTypes;

namespace Syrovio.TFTBackend.BluetoothService
{
    /// <summary>
    /// Collects the notification chunks of one reader answer. The Zhaga frame's length and flags bytes are dropped
    /// from its answer, so both families give the ISO 15693 answer, status flags first.
    /// </summary>
    public class ResponseQueue : IResponseQueue
    {
        private readonly List<byte> _raw = new List<byte>();
        private readonly object _lock = new object();

        public bool IsCompleted { get; set; }

        public void Add(byte[] chunk)
        {
            lock (_lock)
                _raw.AddRange(chunk);
        }

        public byte[] GetRawBytes()
        {
            lock (_lock)
                return _raw.ToArray();
        }

        public ByteArray GetResponseBytesTertium() => TertiumLib.DecodeResponse(GetRawBytes());

        public ByteArray GetResponseBytesZhaga()
        {
            var response = TertiumLib.DecodeResponse(GetRawBytes());
            return response.Mid(2, response.Count - 2);
        }

        public void ResetQueue()
        {
            lock (_lock)
                _raw.Clear();
            IsCompleted = false;
        }
    }
}
