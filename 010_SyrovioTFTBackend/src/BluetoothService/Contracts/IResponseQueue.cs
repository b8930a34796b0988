using Syrovio.TFTBackend.NfcService.NfcDataTypes;

namespace Syrovio.TFTBackend.BluetoothService.Contracts
{
    /// <summary>
    /// Collects the notification chunks of one reader answer until the answer is complete.
    /// </summary>
    public interface IResponseQueue
    {
        bool IsCompleted { get; set; }

        void Add(byte[] chunk);

        byte[] GetRawBytes();

        ByteArray GetResponseBytesTertium();

        ByteArray GetResponseBytesZhaga();

        void ResetQueue();
    }
}
