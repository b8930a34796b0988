using System;

namespace Syrovio.TFTBackend.NfcService.NfcDataTypes
{
    /// <summary>
    /// Tells why a reader found no tag.
    /// </summary>
    public class NfcEventArgs : EventArgs
    {
        public NfcEventArgs(NfcEventType eventType)
        {
            EventType = eventType;
        }

        public NfcEventType EventType { get; }
    }
}
