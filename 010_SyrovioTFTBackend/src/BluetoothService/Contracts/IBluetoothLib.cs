using Syrovio.TFTBackend.NfcService.NfcDataTypes;

namespace Syrovio.TFTBackend.BluetoothService.Contracts
{
    /// <summary>
    /// The command framing of one reader family: ASCII commands, ISO 15693 frames wrapped for the reader, and the end
    /// of an answer.
    /// </summary>
    public interface IBluetoothLib
    {
        byte[] EncodingCommand(string command);

        byte[] CreateCommandFromIsoStandard(ByteArray isoCommand);

        bool IsResponseCompleted(byte[] rawResponse, BluetoothDataTypes.RFIDReader readerType);
    }
}
