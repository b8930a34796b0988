using System;
using System.Linq;
using System.Text;
using Syrovio.TFTBackend.BluetoothService.Contracts;
using Syrovio.TFTBackend.NfcService.NfcDataTypes;

namespace Syrovio.TFTBackend.BluetoothService.RFIDReader
{
    /// <summary>
    /// Framing of the first reader family: a command is its bytes as ASCII hex digits ended by CR, and an answer is
    /// ASCII hex digits ended by CR LF.
    /// </summary>
    public class TertiumLib : IBluetoothLib
    {
        public byte[] EncodingCommand(string command) => Encoding.ASCII.GetBytes(command);

        public virtual byte[] CreateCommandFromIsoStandard(ByteArray isoCommand)
        {
            return EncodingCommand(Convert.ToHexString(isoCommand.ToArray()) + "\r");
        }

        public bool IsResponseCompleted(byte[] rawResponse, BluetoothDataTypes.RFIDReader readerType)
        {
            return rawResponse != null && rawResponse.Length >= 2 && rawResponse[rawResponse.Length - 2] == '\r' && rawResponse[rawResponse.Length - 1] == '\n';
        }

        /// <summary>
        /// The bytes of an answer: its hex digits, without framing characters.
        /// </summary>
        public static ByteArray DecodeResponse(byte[] rawResponse)
        {
            var hex = new string(Encoding.ASCII.GetString(rawResponse).Where(Uri.IsHexDigit).ToArray());
            return new ByteArray(Convert.FromHexString(hex.Length % 2 == 0 ? hex : hex.Substring(0, hex.Length - 1)));
        }
    }
}
