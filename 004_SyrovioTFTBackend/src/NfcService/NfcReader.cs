namespace Syrovio.TFTBackend.NfcService
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    using Syrovio.TFTBackend.Messaging.Events;
    using Syrovio.TFTBackend.NfcService.Contracts;
    using Syrovio.TFTBackend.NfcService.ISOStandard;
    using Syrovio.TFTBackend.NfcService.NfcDataTypes;

    using MvvmCross.Plugin.Messenger;
    using MvvmCross;

    /// <summary>
    /// MobileNfcReader class - This class has NFC tag reading/writing functionality. Note: every action (DetectTag,Read,Write) turns on the rfid field on tag, so the tag gets awakened!
    /// </summary>
    /// <remarks> The next addressing timing must be followed:
    /// 1. dataBlockAddress=(int)Math.Floor((float)byteAddress / BytesInBlock);
    /// 2. bytes from baseAddress which can't be in complete block can be readed via ReadSingleBlock command and cuted!;
    /// 3. bytes which are representing complete block has to be read from Read/WriteMultipleBlock
    /// 4. Read Command is possible only for one block!  
    /// </remarks>
    public class NfcReader : IExtNfcReader
    {
        /// <summary>
        /// Instance of NFC communication framework
        /// </summary>
        private INfcCommunication _nfcCommunication;

        /// <summary>
        /// Instance to messenger singleton
        /// </summary>
        private IMvxMessenger _messenger;

        /// <summary>
        /// Subscription token for NFC reader update events
        /// </summary>
        private MvxSubscriptionToken subscrToken;

        /// <summary>
        /// Amount of retries when error happen
        /// </summary>
        public int RetryCount
        {
            get
            {
                return _retryCount;
            }
            set
            {
                _retryCount = value;
                if (_nfcCommunication != null)
                {
                    _nfcCommunication.RetryCount = value;
                }
            }
        }

        /// <summary>
        /// Backing value of the retry count
        /// </summary>
        private int _retryCount = 5;

        /// <summary>
        /// Tag serial number
        /// </summary>
        private string _tagId;

        /// <summary>
        /// Locking variable if the NFC reader is connected
        /// </summary>
        private bool _connected;

        public NfcReader(IMvxMessenger messenger)
        {
            this.InitNfcCommunication();

            _messenger = messenger;
            subscrToken = _messenger.Subscribe<OnNfcReaderUpdateEvent>(UpdateNfcCommunication);
        }

        private void UpdateNfcCommunication(OnNfcReaderUpdateEvent obj)
        {
            InitNfcCommunication();
        }

        private void InitNfcCommunication()
        {
            INfcCommunication resolvedService;

            if (Mvx.IoCProvider.TryResolve(out resolvedService))
            {
                // Detach current NFC communication events before updating with new one
                if (_nfcCommunication != null)
                {
                    this.DetachNfcCommunicationEvents();
                }

                this._nfcCommunication = resolvedService;
                this._nfcCommunication.RetryCount = RetryCount;

                if (_nfcCommunication != null)
                {
                    this.AttachNfcCommunicationEvents();
                }
            }
        }

        private void DetachNfcCommunicationEvents()
        {
            _nfcCommunication.AdapterConnected -= _nfcCommunication_AdapterConnected;
            _nfcCommunication.AdapterDisconnected -= _nfcCommunication_AdapterDisconnected;
            _nfcCommunication.TagDetected -= _nfcCommunication_TagDetected;
            _nfcCommunication.TagUndetected -= _nfcCommunication_TagUndetected;
        }

        private void AttachNfcCommunicationEvents()
        {
            _nfcCommunication.AdapterConnected += _nfcCommunication_AdapterConnected;
            _nfcCommunication.AdapterDisconnected += _nfcCommunication_AdapterDisconnected;
            _nfcCommunication.TagDetected += _nfcCommunication_TagDetected;
            _nfcCommunication.TagUndetected += _nfcCommunication_TagUndetected;
        }

        private void _nfcCommunication_TagUndetected(object sender, EventArgs e)
        {
            this.RaiseTagUndetected(sender, e);
        }

        private void _nfcCommunication_TagDetected(object sender, string tagId)
        {
            _tagId = tagId;
            this.RaiseTagDetected();
        }

        private void _nfcCommunication_AdapterDisconnected(object sender, EventArgs e)
        {
            this.RaiseAdapterDisconnected();
        }

        private void _nfcCommunication_AdapterConnected(object sender, EventArgs e)
        {
            this.RaiseAdapterConnected();
        }
        #region IExtNfcReader implementation

        public bool Connected
        {
            get
            {
                return this._connected;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the API is supported.
        /// </summary>
        public bool IsAvailable
        {
            get
            {
                return _nfcCommunication?.IsAvailable ?? false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the API is enabled.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return _nfcCommunication?.IsEnabled ?? false;
            }
        }

        /// <summary>
        /// Gets the tag id.
        /// </summary>
        public string NfcTagSerial
        {
            get { return _tagId; }
        }

        /// <summary>
        /// Gets the NFC reader type.
        /// </summary>
        public NfcReaderType ReaderType
        {
            get
            {
                return this._nfcCommunication.ReaderType;
            }
        }

        /// <summary>
        /// The adapter connected.
        /// </summary>
        public event EventHandler<EventArgs> AdapterConnected;

        /// <summary>
        /// The adapter disconnected.
        /// </summary>
        public event EventHandler<EventArgs> AdapterDisconnected;

        /// <summary>
        /// The tag detected.
        /// </summary>
        public event EventHandler<EventArgs> TagDetected;

        /// <summary>
        /// The tag not detected.
        /// </summary>
        public event EventHandler<EventArgs> TagUndetected;

        /// <summary>
        /// The raise tag detected.
        /// </summary>
        private void RaiseTagDetected()
        {
            this.TagDetected?.Invoke(this, null);
        }

        /// <summary>
        /// The raise tag undetected.
        /// </summary>
        private void RaiseTagUndetected(object sender, EventArgs e)
        {
            this.TagUndetected?.Invoke(this, e);
        }

        /// <summary>
        /// The raise adapter connected.
        /// </summary>
        public void RaiseAdapterConnected()
        {
            _connected = true;
            this.AdapterConnected?.Invoke(this, null);
        }

        /// <summary>
        /// The raise adapter disconnected.
        /// </summary>
        public void RaiseAdapterDisconnected()
        {
            _connected = false;
            this.AdapterDisconnected?.Invoke(this, null);
        }

        /// <summary>
        /// Connects to BLE USB reader.
        /// </summary>
        /// <returns> Returns True if the connection to the USB is established. </returns>
        public bool Connect()
        {
            if (_connected = _nfcCommunication.Connect())
            {
                var systemInfo = _nfcCommunication.SendCommand(ISO15693_Utils.CreateGetSystemInfoCommand(false));
                DetectAddressingMode(systemInfo[systemInfo.Count - 1]);
                NfcTagType = GetTagTypeFromMemorySize(systemInfo);
            }

            return _connected;
        }

        private void DetectAddressingMode(int icReference)
        {
            switch (icReference)
            {
                case 0x38:
                    ISO15693_Utils.UseProtocolExtension = false;
                    break;
                case 0x4D:
                case 0x4E:
                    ISO15693_Utils.UseProtocolExtension = true;
                    break;
                default:
                    Logger.Error(string.Format("Unknown chip type {0:X2}", icReference));
                    ISO15693_Utils.UseProtocolExtension = true;
                    break;
            }
        }
        
        /// <summary>
        /// Gets the layout of the tag on the reader, told by its memory size (found on Connect).
        /// </summary>
        public NfcTagType NfcTagType { get; private set; } = NfcTagType.NONE;

        /// <summary>
        /// Gets the tag id as bytes, most significant first.
        /// </summary>
        public ByteArray GetSerialNumber()
        {
            return string.IsNullOrEmpty(_tagId) ? new ByteArray() : new ByteArray(ByteArray.StringToByteArray(_tagId));
        }

        public void CancelReaderToken()
        {
            this._nfcCommunication?.CancelReaderToken();
        }

        /// <summary>
        /// Tells whether the reader in use reported no iOS NFC error (which a device without NFC tag reading gives).
        /// </summary>
        public bool IsDeviceSupportedOnIos()
        {
            return !(this._nfcCommunication?.CheckIfiOSError() ?? false);
        }

        /// <summary>
        /// Reads the memory size from a Get System Info answer (flags, info flags, UID, then DSFID, AFI and memory size
        /// as the info flags announce them): up to 128 bytes is the NFC3 layout, up to 512 bytes NFC1, more NFC2.
        /// </summary>
        private NfcTagType GetTagTypeFromMemorySize(ByteArray systemInfo)
        {
            const int infoFlagsIndex = 1, uidLength = 8;
            byte infoFlags = systemInfo[infoFlagsIndex];
            int index = infoFlagsIndex + 1 + uidLength + ((infoFlags & 0x01) != 0 ? 1 : 0) + ((infoFlags & 0x02) != 0 ? 1 : 0);
            if ((infoFlags & 0x04) == 0)
                return NfcTagType.NONE;

            int blocks = ISO15693_Utils.UseProtocolExtension ? (systemInfo[index] | systemInfo[index + 1] << 8) + 1 : systemInfo[index] + 1;
            int blockSize = (systemInfo[index + (ISO15693_Utils.UseProtocolExtension ? 2 : 1)] & 0x1F) + 1;
            int memorySize = blocks * blockSize;
            return memorySize <= 128 ? NfcTagType.NFC3 : memorySize <= 512 ? NfcTagType.NFC1 : NfcTagType.NFC2;
        }

        public Task DetectTag()
        {
            return this._nfcCommunication.DetectTag();
        }

        /// <summary>
        /// Disconnects from USB BLE NFC reader.
        /// </summary>
        public void Disconnect()
        {
            //start disconnecting
            this._nfcCommunication.Disconnect();
        }

        /// <summary>
        /// Reads tag content from the given address to the given length.
        /// </summary>
        /// <param name="startAddress">The start address.</param>
        /// <param name="len">The len.</param>
        /// <returns>byte array</returns>
        public ByteArray Read(int startAddress, int len)
        {
            Logger.Trace(string.Format("MobileNfcReader.Read Adr={0:X}, Len={1}", startAddress, len));

            var dataBlockAddress = NfcUtils.GetDataBlockAddress(startAddress);

            var totalBlocks = NfcUtils.GetTotalBlocks(len, startAddress);
           
            //use adress and length to readout of the correct blocks to output;
            // get entire blocks
            var mb = ReadBlocks(dataBlockAddress, totalBlocks);

            Logger.Trace("MobileNfcReader.Read done.");

            return mb.Mid(startAddress % NfcUtils.BytesInBlock, len);
        }
    
        /// <summary>
        /// Writes data array from specified address
        /// </summary>
        /// <param name="startAddress">RFID tag address from which to start writing to</param>
        /// <param name="data"> Array of data to be written to RFID tag </param>
        public void Write(int startAddress, ByteArray data)
        {
            Logger.Trace(string.Format("MobileNfcReader.Write Adr={0:X}, Len={1}", startAddress, data.Count));

            WriteMultipleBlocks(startAddress, data);

            Logger.Trace("MobileNfcReader.Write done.");
        }

        /// <summary>
        /// Readout NFC tag content in blocks
        /// </summary>
        /// <param name="startAddress"> For the first block </param>
        /// <param name="totalBlocks"> Number of blocks to read - can't be 0 </param>
        /// <returns>Organize received blocks in ByteArray</returns>
        private ByteArray ReadBlocks(int startAddress, int totalBlocks)
        {
            var blockContent = ReadMultipleBlocksWithSingleBlockCommand(startAddress, totalBlocks);

            var byteContent = new ByteArray();

            foreach (var value in blockContent.Values)
            {
                byteContent.AddRange(value);
            }

            return byteContent;
        }

        /// <summary>
        /// For SL2ICS20 chip, which has limitation of 32 blocks we shuld calculate correct offset and read
        /// </summary>
        /// <param name="startAddress"></param>
        /// <param name="totalBlocks"></param>
        /// <returns></returns>
        private Dictionary<Int16, byte[]> ReadMultipleBlocks(int startAddress, int totalBlocks)
        {
            var resultDictionary = new Dictionary<Int16, byte[]>();
            byte[] readedBlocks;
            Int16 dictionaryName = 0;
            int bufferStartAddress;
            long remainingNumberOfBlocks;

            var remainderBlocks = startAddress % NfcUtils.ReadMultipleBlock_MaxNumberOfBlocks;
            if (remainderBlocks > 0)
            {
                var numberOfBlocksToRead = NfcUtils.ReadMultipleBlock_MaxNumberOfBlocks - remainderBlocks;
                if (numberOfBlocksToRead > totalBlocks)
                {
                    numberOfBlocksToRead = totalBlocks;
                }
                //Start address is on half of the max number of blocks
                readedBlocks = this.SendReadMultipleBlockCommand(startAddress, numberOfBlocksToRead);
                resultDictionary.Add(dictionaryName++, readedBlocks);
                bufferStartAddress = startAddress + numberOfBlocksToRead;
                // Substract
                remainingNumberOfBlocks = totalBlocks - numberOfBlocksToRead;
            }
            else
            {
                bufferStartAddress = startAddress;
                remainingNumberOfBlocks = totalBlocks;
            }

            if (remainingNumberOfBlocks == 0)
            {
                return resultDictionary;
            }

            var numberOfIterations = (int)Math.Ceiling((decimal)remainingNumberOfBlocks / NfcUtils.ReadMultipleBlock_HalfNumberOfBlocks);
            var numberOfBlocksInLastBatch = remainingNumberOfBlocks % NfcUtils.ReadMultipleBlock_HalfNumberOfBlocks;
            for (int i = 0; i < numberOfIterations - 1; i++)
            {
                //Start address is on half of the max number of blocks
                readedBlocks = this.SendReadMultipleBlockCommand(bufferStartAddress + (i * NfcUtils.ReadMultipleBlock_HalfNumberOfBlocks), NfcUtils.ReadMultipleBlock_HalfNumberOfBlocks);
                resultDictionary.Add(dictionaryName++, readedBlocks);
            }
            //Do the last chung (with different offset and number of blocks to Read!)
            readedBlocks = this.SendReadMultipleBlockCommand(bufferStartAddress + ((numberOfIterations - 1) * NfcUtils.ReadMultipleBlock_HalfNumberOfBlocks), numberOfBlocksInLastBatch == 0 ? NfcUtils.ReadMultipleBlock_HalfNumberOfBlocks : (int)numberOfBlocksInLastBatch);
            resultDictionary.Add(dictionaryName++, readedBlocks);

            return resultDictionary;
        }

        private Dictionary<Int16, byte[]> ReadMultipleBlocksWithSingleBlockCommand(int startAddress, int totalBlocks)
        {
            var resultDictionary = new Dictionary<Int16, byte[]>();
            for (int i = 0; i < totalBlocks; i++)
            {
                byte[] readedBlocks = this.SendReadSingleBlockCommand(startAddress + i);
                resultDictionary.Add((Int16)(startAddress + i), readedBlocks);
            }

            return resultDictionary;
        }

        /// <summary>
        /// Write to NFC tag in blocks. Since no multiple block write command is supported by Reader we write block by block!
        /// </summary>
        /// <param name="startAddress">specified address for the writing operation</param>
        /// <param name="data">the bytes to write</param>
        /// <remarks>if startaddress is within a complete block, it is overwritten completely(not the former bytes of content are retained).
        /// That is why we need to read contains of block first, change it and then write it to the block.</remarks>
        private void WriteMultipleBlocks(int startAddress, ByteArray data)
        {
            // Dividing startAddress/BytesInBlock :
            // first part gives blockAddress, second byteInBlockAdr
            int wBlockStart = NfcUtils.GetDataBlockAddress(startAddress);
            int wBlockEnd = NfcUtils.GetDataBlockAddress(startAddress + data.Count);

            // Calculate how many entire blocks we are going to write to
            int numberOfAddressedBlocks = NfcUtils.GetTotalBlocks(data.Count, startAddress);
          
            int bytesInBlockAtStart = startAddress % NfcUtils.BytesInBlock;
            int bytesInBlockAtEnd = (startAddress + data.Count) % NfcUtils.BytesInBlock;
            ByteArray totalBytesToCommit = new ByteArray(numberOfAddressedBlocks);


            if (bytesInBlockAtStart > 0)
            {
                var readedBlocks = SendReadSingleBlockCommand(wBlockStart);
                totalBytesToCommit.AddRange(readedBlocks.Take(bytesInBlockAtStart));
            }

            totalBytesToCommit.AddRange(data);

            if (bytesInBlockAtEnd > 0)
            {
                //read last byte from block
                var newblock = SendReadSingleBlockCommand(wBlockEnd);
                totalBytesToCommit.AddRange(newblock.Skip(bytesInBlockAtEnd));
            }

            for (int i = 0; i < numberOfAddressedBlocks; ++i)
            {
                var dataToWrite = totalBytesToCommit.Mid(i * NfcUtils.BytesInBlock, NfcUtils.BytesInBlock).ToArray();
                var responseCode = SendWriteSingleBlockCommand(wBlockStart + i, dataToWrite);
                if (responseCode != 0)
                {
                    throw new InvalidOperationException(string.Format("Writing block {0} failed with response code {1:X2}", wBlockStart + i, responseCode));
                }
            }
        }

        /// <summary>
        /// Reads entire memory block from NFC HB tag 
        /// </summary>
        /// <param name="blockAddress"> Address of the block to read</param>        
        /// <returns> Array of Blocks in the Response Message</returns>
        /// <remarks> Returns the received byte array with the extraced result code.</remarks>
        private byte[] SendReadSingleBlockCommand(int blockAddress)
        {
            ByteArray commandToSend = ISO15693_Utils.CreateReadSingleBlockCommand(blockAddress);

            return _nfcCommunication.SendCommand(commandToSend).Skip(1).ToArray();
        }

        private int SendGetSystemInfoCommand()
        {
            ByteArray commandToSend = ISO15693_Utils.CreateGetSystemInfoCommand(false);

            ByteArray info = _nfcCommunication.SendCommand(commandToSend);

            return info[info.Count - 1];
        }

        /// <summary>
        /// Reads entire memory block from NFC HB tag 
        /// </summary>
        /// <param name="blockAddress"> first address for the reading command </param>
        /// <param name="numberOfBlocks"> Number of blocks to read from the start address - can't be 0</param>       
        /// <returns> Received byte array</returns>
        private byte[] SendReadMultipleBlockCommand(int blockAddress, int numberOfBlocks)
        {
            ByteArray commandToSend = ISO15693_Utils.CreateReadMultipleBlockCommand(blockAddress, numberOfBlocks);

            return _nfcCommunication.SendCommand(commandToSend).Skip(1).ToArray();
        }

        /// <summary>
        ///  Write a single block of NFC NT3 / NFC HB tag
        /// </summary>
        /// <param name="dataBlockIndex"> specified address for the writing operation </param>
        /// <param name="dataToWrite"> the bytes to write </param>
        /// <returns>byte array received - Response Code</returns>
        /// <remarks> If successful return must be 0, so the operation could be successfully checked by reading one byte!</remarks>
        private byte SendWriteSingleBlockCommand(int dataBlockIndex, byte[] dataToWrite)
        {
            // COMMAND TO SEND
            ByteArray commandToSend = ISO15693_Utils.CreateWriteSingleBlockCommand(dataBlockIndex, dataToWrite);

            return (byte)_nfcCommunication.SendCommand(commandToSend)[0];
        }
        #endregion
    }
}
