using Syrovio.TFTBackend.NfcService.NfcDataTypes;

namespace Syrovio.TFTBackend.NfcService.ISOStandard
{
    public static class ISO15693_Utils
    {
        public enum RequestFlags
        {
            Read_Write_Option = 0x0a,  // non inventory flags
            Inventory_Option  = 0x26   // inventory flags
        }

        private const byte Subcarrier_Flag       = 0x01;
        private const byte Data_Rate_Flag        = 0x02;
        private const byte Inventory_Flag        = 0x04;
        private const byte Protocol_Extension_Flag = 0x08;
        private const byte Select_Flag           = 0x10;
        private const byte Address_Flag          = 0x20;
        private const byte Option_Flag           = 0x40;
        private const byte AFI_Flag              = 0x10;
        private const byte Nb_Slots_Flag         = 0x20;

        /// <summary>
        /// Command codes according to ISO15693  
        /// </summary>
        public enum Command
        {
            Inventory = 0x01,
            Reading = 0x20,
            Writing = 0x21,
            Reading_Multiple = 0x23,
            GetSystemInfo = 0x2b,
            PresentSectorPassword = 0xb3
        }

        public enum ReturnCode
        {
            /// <summary>
            ///     Command execution Ok.
            /// </summary>
            Success = 0x00,

            /// <summary>
            ///     The specified information does not exist (or generally not available) in the tag memory.
            /// </summary>
            Mem_Not_Present = 0x01,

            /// <summary>
            ///     The tag memory is locked for the specified information.
            /// </summary>
            Locked_Mem = 0x02,

            /// <summary>
            ///     Error when inventory a tag
            /// </summary>
            Inventory_Error = 0x03,

            /// <summary>
            ///     Timeout error
            /// </summary>
            Timeout = 0x0d,

            /// <summary>
            ///     The command has not been recognized by the tag. It is not valid for this tag type.
            /// </summary>
            Command_Not_Implemented = 0x0E,

            /// <summary>
            ///     Inappropriate command parameters.
            /// </summary>
            Command_Not_Valid = 0x0f
        }

        private static ByteArray _command = new ByteArray(4);

        public static bool UseProtocolExtension { get; set; } = true;

        public static ByteArray CreateReadSingleBlockCommand(int address)
        {
            _command.Clear();
            _command.Add((byte)(UseProtocolExtension ? (int)RequestFlags.Read_Write_Option : (int)RequestFlags.Read_Write_Option & 0xf7));
            _command.Add(32);
            _command.Add((byte)(address & 0xff));
            if (UseProtocolExtension) _command.Add((byte)(address >> 8 & 0xff));
            return _command;
        }

        // CreateReadMultipleBlockCommand returns a command to read multiple data blocks from a tag
        public static ByteArray CreateReadMultipleBlockCommand(
            int address, //First block to read 
            int numberOfBlocks // Number of blocks to read
            )
        {
            _command.Clear();
            _command.Add((byte)(UseProtocolExtension ? (int)RequestFlags.Read_Write_Option : (int)RequestFlags.Read_Write_Option & 0xf7));
            _command.Add((byte)Command.Reading_Multiple);
            _command.Add((byte)(address & 0xff));
            if (UseProtocolExtension) _command.Add((byte)((address >> 8) & 0xff));
            _command.Add((byte)(numberOfBlocks - 1));
            return _command;
        }

        public static ByteArray PresentSectorPasswordCommand(
            byte[] nfcTagSerial,
            byte[] passwordToPresent,
            byte passwordIndex)
        {
            _command.Clear();
            _command.Add((byte)((int)RequestFlags.Read_Write_Option & 0xf7));
            _command.Add((byte)Command.PresentSectorPassword);
            _command.Add(nfcTagSerial[6]);
            _command.Add(passwordIndex);
            _command.Add(passwordToPresent[0]);
            _command.Add(passwordToPresent[1]);
            _command.Add(passwordToPresent[2]);
            _command.Add(passwordToPresent[3]);
            return _command;
        } 

        public static ByteArray RFTimeoutCommand(byte timeout)
        {
            _command.Clear();
            _command.Add(0x0c);
            _command.Add(0x00);
            _command.Add(0x2e);
            _command.Add(0xfb);
            _command.Add(timeout);
            _command.Add(0x00);
            return _command;
        }

        public static ByteArray CreateWriteSingleBlockCommand(int dataBlockIndex, byte[] dataToWrite)
        {
            _command.Clear();
            _command.Add((byte)(UseProtocolExtension ? (int)RequestFlags.Read_Write_Option : (int)RequestFlags.Read_Write_Option & 0xf7));
            _command.Add((byte)Command.Writing);
            _command.Add((byte)(dataBlockIndex & 0xff));     // low byte of block number
            if (UseProtocolExtension) _command.Add((byte)((dataBlockIndex >> 8) & 0xff));
            _command.Add(dataToWrite[0]);
            _command.Add(dataToWrite[1]);
            _command.Add(dataToWrite[2]);
            _command.Add(dataToWrite[3]);
            return _command;
        }

        // Create a command to inventory for Tags
        public static ByteArray CreateInventoryCommand()
        {
            _command.Clear();
            _command.Add((byte)RequestFlags.Inventory_Option);
            _command.Add((byte)Command.Inventory);
            _command.Add(0x00);
            return _command;
        }


        public static ByteArray CreateGetSystemInfoCommand(bool useProtocolExtension) // create a command to get the system information
        {
            _command.Clear();
            _command.Add((byte)(useProtocolExtension ? (int)RequestFlags.Read_Write_Option : (int)RequestFlags.Read_Write_Option & 0xf7));
            _command.Add((byte)Command.GetSystemInfo);
            return _command;
        }

    }
}
