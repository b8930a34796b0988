/*
 * Tests the NFC reader against an in-memory tag that answers ISO 15693 commands. The reader must
 * tell the tag layout from the system information, turn byte-addressed reads and writes into whole
 * 4-byte block commands, and report a refused write as an exception. Each test registers its tag
 * in the Mvx container, then builds and connects a reader over it.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross;
using MvvmCross.Plugin.Messenger;
using Syrovio.TFTBackend.BluetoothService.BluetoothDataTypes;
using Syrovio.TFTBackend.NfcService;
using Syrovio.TFTBackend.NfcService.Contracts;
using Syrovio.TFTBackend.NfcService.NfcDataTypes;
using Xunit;

namespace Syrovio.TFTBackend.Tests
{
    /// <summary>
    /// The NFC reader over a tag that answers ISO 15693 commands.
    /// </summary>
    public class NfcReaderTests
    {
        [Theory]
        [InlineData(8192, 0x4E, NfcTagType.NFC2)]
        [InlineData(512, 0x38, NfcTagType.NFC1)]
        [InlineData(128, 0x38, NfcTagType.NFC3)]
        public void TheTagLayoutIsToldByTheMemorySize(int size, byte icReference, NfcTagType expected)
        {
            // The system information reports the block count minus one. 8192 bytes give 2047, sent
            // as two bytes, while 512 and 128 bytes give 127 and 31, each in a single byte; the
            // expected layouts are NFC2, NFC1 and NFC3.
            var reader = Connect(new IsoTag(size, icReference));

            Assert.Equal(expected, reader.NfcTagType);
        }

        [Fact]
        public void UnalignedWritesKeepTheRestOfTheirBlocks()
        {
            var tag = new IsoTag(8192, 0x4E);
            Array.Fill(tag.Memory, (byte)0xEE);
            var reader = Connect(tag);

            // Six bytes at address 5 cover bytes 5 to 10, which lie in block 1 (bytes 4 to 7) and
            // block 2 (bytes 8 to 11). The reader must read those blocks first so that bytes 4 and
            // 11 keep their 0xEE.
            reader.Write(5, new ByteArray(new byte[] { 1, 2, 3, 4, 5, 6 }));

            Assert.Equal(new byte[] { 0xEE, 1, 2, 3, 4, 5, 6, 0xEE }, tag.Memory[4..12]);
            // Address 6 is unaligned as well: 2 and 3 come from the end of block 1 and 4 from the
            // start of block 2.
            Assert.Equal(new byte[] { 2, 3, 4 }, reader.Read(6, 3).ToArray());
            // 0x1FFE is two bytes before the end of the 8192 bytes, so this read reaches into the
            // last block.
            Assert.Equal(new byte[] { 0xEE, 0xEE }, reader.Read(0x1FFE, 2).ToArray());
        }

        [Fact]
        public void AWriteTheTagRefusesIsNotTakenAsStored()
        {
            // Block 2 covers bytes 8 to 11, so a six-byte write from address 4 reaches it after
            // block 1. The tag answers with its error flag, and the reader must throw rather than
            // report the write as done.
            var reader = Connect(new IsoTag(8192, 0x4E) { LockedBlock = 2 });

            Assert.Throws<InvalidOperationException>(() => reader.Write(4, new ByteArray(new byte[] { 1, 2, 3, 4, 5, 6 })));
        }

        private static NfcReader Connect(IsoTag tag)
        {
            // The tag reaches the reader only through the container, so it is registered before
            // the reader is built and connected.
            Mvx.IoCProvider.RegisterSingleton<INfcCommunication>(tag);
            var reader = new NfcReader(new MvxMessengerHub());
            Assert.True(reader.Connect());
            return reader;
        }

        /// <summary>
        /// A tag with 4-byte blocks that answers Get System Info, Read Single Block and Write Single Block. A block
        /// number has two bytes when the request sets the protocol extension flag.
        /// </summary>
        private class IsoTag : INfcCommunication
        {
            /// <summary>
            /// When this bit of the flags byte is set, the block number takes two bytes, least
            /// significant first.
            /// </summary>
            private const byte ProtocolExtensionFlag = 0x08;
            private readonly byte _icReference;

            public IsoTag(int size, byte icReference)
            {
                Memory = new byte[size];
                _icReference = icReference;
            }

            public byte[] Memory { get; }

            /// <summary>A block whose writes the tag answers with an error (the block is locked).</summary>
            public int LockedBlock { get; set; } = -1;

            public ByteArray SendCommand(ByteArray command)
            {
                bool extended = (command[0] & ProtocolExtensionFlag) != 0;
                // A command without a block number, such as Get System Info, counts as block 0. An
                // extended block number moves the write data one byte later.
                int block = command.Count > 2 ? command[2] | (extended ? command[3] << 8 : 0) : 0;
                int dataStart = extended ? 4 : 3;
                switch (command[1])
                {
                    case 0x2B:
                        // The count sent is the number of blocks minus one: 8192 bytes are 2048
                        // blocks, so 2047 is sent.
                        int blocks = Memory.Length / 4 - 1;
                        var info = new ByteArray { 0x00, 0x0F, 0xE0, 0x02, 0x11, 0x22, 0x33, 0x44, 0x55, 0x66, 0x00, 0x00 };
                        // With IC reference 0x38 the count takes one byte; otherwise it takes two
                        // bytes, least significant first, so 2047 becomes 0xFF, 0x07.
                        info.AddRange(_icReference == 0x38 ? new[] { (byte)blocks } : new[] { (byte)blocks, (byte)(blocks >> 8) });
                        info.Add(0x03);
                        info.Add(_icReference);
                        return info;
                    case 0x20:
                        // The answer is a status byte of 0 followed by the block's four bytes; a
                        // block past the end yields fewer bytes.
                        return new ByteArray(new byte[] { 0x00 }.Concat(Memory.Skip(block * 4).Take(4)));
                    case 0x21:
                        // A refused write answers with the error flag and an error code and leaves
                        // memory unchanged.
                        if (block == LockedBlock)
                            return new ByteArray { 0x01, 0x12 };
                        command.Skip(dataStart).Take(4).ToArray().CopyTo(Memory, block * 4);
                        return new ByteArray { 0x00 };
                    default:
                        // Any other command is answered with the error flag.
                        return new ByteArray { 0x01, 0x0E };
                }
            }

            public NfcReaderType ReaderType => NfcReaderType.Mobile;
            public RFIDReader RFIDReaderType { get; set; }
            public bool IsAvailable => true;
            public bool IsEnabled => true;
            public int RetryCount { get; set; }
            public bool Connect() => true;
            public void Disconnect() { }
            public Task DetectTag() => Task.CompletedTask;
            public void CancelReaderToken() { }
            public bool CheckIfiOSError() => false;
            public event EventHandler<EventArgs> AdapterConnected { add { } remove { } }
            public event EventHandler<EventArgs> AdapterDisconnected { add { } remove { } }
            public event EventHandler<string> TagDetected { add { } remove { } }
            public event EventHandler<EventArgs> TagUndetected { add { } remove { } }
        }
    }
}
