/*
 * Provides an NFC reader for the programming tests whose tag is a plain byte array. Reads and
 * writes by address go straight to Memory, and Put lets a test lay out raw bytes before a run.
 * Every connection and detection call succeeds at once without raising events.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Syrovio.TFTBackend.NfcService.Contracts;
using Syrovio.TFTBackend.NfcService.NfcDataTypes;

namespace Syrovio.TFTBackend.Tests
{
    /// <summary>
    /// A tag on the reader, held in memory: reads and writes go to a byte image.
    /// </summary>
    internal class MemoryTag : IExtNfcReader
    {
        public MemoryTag(NfcTagType tagType, int size, string serial = "E0-02-23-45-67-89-AB-CD")
        {
            NfcTagType = tagType;
            Memory = new byte[size];
            NfcTagSerial = serial;
        }

        public byte[] Memory { get; }

        public NfcTagType NfcTagType { get; }

        public string NfcTagSerial { get; }

        /// <summary>
        /// Skip and Take cut the result short at the end of the memory instead of throwing, so a
        /// read past the end returns fewer bytes than asked for.
        /// </summary>
        public ByteArray Read(int startAddress, int len) => new ByteArray(Memory.Skip(startAddress).Take(len));

        /// <summary>
        /// Array.CopyTo throws when the data would run past the end of the memory, so a write out
        /// of range fails with an exception instead of being cut short.
        /// </summary>
        public void Write(int startAddress, ByteArray data) => data.ToArray().CopyTo(Memory, startAddress);

        public void Put(int address, params byte[] data) => data.CopyTo(Memory, address);

        public ByteArray GetSerialNumber() => new ByteArray(ByteArray.StringToByteArray(NfcTagSerial));

        public bool Connected => true;
        public bool IsEnabled => true;
        public bool IsAvailable => true;
        public int RetryCount { get; set; }
        public NfcReaderType ReaderType => NfcReaderType.Mobile;
        public bool Connect() => true;
        public void Disconnect() { }
        public Task DetectTag() => Task.CompletedTask;
        public void CancelReaderToken() { }
        public bool IsDeviceSupportedOnIos() => true;
        /// <summary>
        /// These events ignore subscribers and are never raised, because the tag counts as present
        /// and connected from the start.
        /// </summary>
        public event EventHandler<EventArgs> AdapterConnected { add { } remove { } }
        public event EventHandler<EventArgs> AdapterDisconnected { add { } remove { } }
        public event EventHandler<EventArgs> TagDetected { add { } remove { } }
        public event EventHandler<EventArgs> TagUndetected { add { } remove { } }
    }
}
