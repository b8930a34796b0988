using System;
using Syrovio.TFTBackend.NfcService.NfcDataTypes;

namespace Syrovio.TFTBackend.BluetoothService.RFIDReader
{
    /// <summary>
    /// Framing of the Zhaga reader family, as its set-up commands show it: "$:" then the number of hex digits that
    /// follow (themselves included), a flags byte, the command bytes, and CR. Answers come in the same frame.
    /// </summary>
    public class ZhagaLib : TertiumLib
    {
        public const byte IsoPassThroughFlags = 0x01;

        public override byte[] CreateCommandFromIsoStandard(ByteArray isoCommand)
        {
            var body = IsoPassThroughFlags.ToString("X2") + Convert.ToHexString(isoCommand.ToArray());
            return EncodingCommand("$:" + (body.Length + 2).ToString("X2") + body + "\r");
        }
    }
}
