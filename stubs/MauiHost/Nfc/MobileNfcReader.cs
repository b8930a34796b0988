// Stand-in for the Android phone's NFC reader (the app's MobileNfcReader over Android's NfcV): the tag of a driver is
// "on the reader" as a memory image in a file, and the ISO 15693 commands the backend's NfcReader sends are answered
// from that image. The file is named by the environment setting T4T_NFC_TAG_IMAGE; without it, driver-tag.bin in the
// host's data folder, made from the sample shipped here (a driver's NFC2 tag) the first time. Writes are saved to the file.
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Syrovio.TFTBackend.BluetoothService.BluetoothDataTypes;
using Syrovio.TFTBackend.NfcService.Contracts;
using Syrovio.TFTBackend.NfcService.NfcDataTypes;

namespace MauiHost.Nfc
{
    /// <summary>
    /// The phone's built-in NFC reader with one ISO 15693 tag (4-byte blocks) in front of it. A tag is found each time
    /// the app asks for one (DetectTag): the image is read from its file then, so another file can be put in place
    /// between two operations. Tags of more than 256 blocks report IC reference 0x4E (2-byte block numbers), smaller
    /// ones 0x38.
    /// </summary>
    public class MobileNfcReader : INfcCommunication, IMobileNfcReader
    {
        public const string ImageSettingName = "T4T_NFC_TAG_IMAGE";
        public const string SampleImageName = "driver-tag.bin";

        private const byte ProtocolExtensionFlag = 0x08;
        private const int BlockSize = 4;
        private static readonly byte[] Uid = { 0xE0, 0x02, 0x23, 0x00, 0x4E, 0x21, 0x7A, 0x15 }; // most significant first

        private readonly object _lock = new object();
        private byte[] _memory;
        private CancellationTokenSource _detection;

        /// <summary>
        /// Gets the file that holds the tag's memory.
        /// </summary>
        public string ImageFile
        {
            get
            {
                var file = Environment.GetEnvironmentVariable(ImageSettingName);
                if (!string.IsNullOrEmpty(file))
                    return file;

                file = Path.Combine(Host.DataFolder ?? Environment.CurrentDirectory, SampleImageName);
                if (!File.Exists(file))
                {
                    using var sample = typeof(MobileNfcReader).Assembly.GetManifestResourceStream(SampleImageName);
                    using var copy = File.Create(file);
                    sample.CopyTo(copy);
                }

                return file;
            }
        }

        #region properties

        public NfcReaderType ReaderType => NfcReaderType.Mobile;

        public RFIDReader RFIDReaderType { get; set; }

        public bool IsAvailable => true;

        public bool IsEnabled => true;

        public int RetryCount { get; set; }

        #endregion properties

        #region methods

        /// <summary>
        /// Answers Inventory, Get System Info, Read Single Block, Read Multiple Blocks and Write Single Block; the
        /// answer starts with the response flags (0x00, or 0x01 and an error code).
        /// </summary>
        public ByteArray SendCommand(ByteArray command)
        {
            lock (_lock)
            {
                var memory = _memory ?? (_memory = File.ReadAllBytes(ImageFile));
                bool extended = (command[0] & ProtocolExtensionFlag) != 0;
                int blockNumberLength = extended ? 2 : 1;
                int block = command.Count > 2 ? command[2] | (extended && command.Count > 3 ? command[3] << 8 : 0) : 0;
                int blocks = memory.Length / BlockSize;

                switch (command[1])
                {
                    case 0x01: // Inventory: DSFID, UID least significant byte first
                        return new ByteArray(new byte[] { 0x00, 0x00 }.Concat(Uid.Reverse()));

                    case 0x2B: // Get System Info: DSFID, AFI, memory size, IC reference present
                        var info = new ByteArray { 0x00, 0x0F };
                        info.AddRange(Uid.Reverse());
                        info.AddRange(new byte[] { 0x00, 0x00 });
                        info.Add((byte)(blocks - 1));
                        if (blocks > 256)
                            info.Add((byte)((blocks - 1) >> 8));
                        info.Add(BlockSize - 1);
                        info.Add(blocks > 256 ? (byte)0x4E : (byte)0x38);
                        return info;

                    case 0x20: // Read Single Block
                        if (block >= blocks)
                            return new ByteArray { 0x01, 0x10 };
                        return new ByteArray(new byte[] { 0x00 }.Concat(memory.Skip(block * BlockSize).Take(BlockSize)));

                    case 0x23: // Read Multiple Blocks: the block count less one follows the block number
                        int count = command[2 + blockNumberLength] + 1;
                        if (block + count > blocks)
                            return new ByteArray { 0x01, 0x10 };
                        return new ByteArray(new byte[] { 0x00 }.Concat(memory.Skip(block * BlockSize).Take(count * BlockSize)));

                    case 0x21: // Write Single Block
                        if (block >= blocks)
                            return new ByteArray { 0x01, 0x10 };
                        command.Skip(2 + blockNumberLength).Take(BlockSize).ToArray().CopyTo(memory, block * BlockSize);
                        File.WriteAllBytes(ImageFile, memory);
                        return new ByteArray { 0x00 };

                    default:
                        return new ByteArray { 0x01, 0x01 };
                }
            }
        }

        public bool Connect()
        {
            return true;
        }

        public void Disconnect()
        {
        }

        /// <summary>
        /// Puts the tag in front of the phone: it is found right after the call, on the caller's thread (the main
        /// thread, as Android hands a tag to the activity), or is reported missing if its file is gone.
        /// </summary>
        public Task DetectTag()
        {
            var detection = new CancellationTokenSource();
            Interlocked.Exchange(ref _detection, detection)?.Cancel();
            // As the phone's reader does, the tag is reported on a thread of its own, not on the main thread (the
            // backend waits for its database there while it reads).
            SendOrPostCallback found = _ =>
            {
                if (detection.IsCancellationRequested)
                    return;
                if (!File.Exists(ImageFile))
                {
                    TagUndetected?.Invoke(this, new NfcEventArgs(NfcEventType.EcgNotFound));
                    return;
                }

                lock (_lock)
                    _memory = File.ReadAllBytes(ImageFile);
                TagDetected?.Invoke(this, BitConverter.ToString(Uid));
            };

            Task.Run(() => found(null));
            return Task.CompletedTask;
        }

        public void CancelReaderToken()
        {
            _detection?.Cancel();
        }

        public bool CheckIfiOSError()
        {
            return false;
        }

        #endregion methods

        #region events

        public event EventHandler<EventArgs> AdapterConnected;

        public event EventHandler<EventArgs> AdapterDisconnected;

        public event EventHandler<string> TagDetected;

        public event EventHandler<EventArgs> TagUndetected;

        #endregion events
    }
}
