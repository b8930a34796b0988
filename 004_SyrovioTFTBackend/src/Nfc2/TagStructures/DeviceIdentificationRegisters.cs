namespace Syrovio.TFTBackend.Nfc2.TagStructures
{
    using Syrovio.TFTBackend.Nfc2.Contracts;
    using Syrovio.TFTBackend.NfcService.NfcDataTypes;

    public class DeviceIdentificationRegisters : CrcValidator
    {
        #region structure constructor
        
        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceIdentificationRegisters"/> class.
        /// </summary>
        public DeviceIdentificationRegisters()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceIdentificationRegisters"/> class.
        /// </summary>
        /// <param name="data">The data.</param>
        public DeviceIdentificationRegisters(ByteArray data) : base(data)
        {
            InterpretData(data);
        }
        #endregion

        #region properties

        /// <summary>
        /// Gets the manufacturer code
        /// </summary>
        public byte ManufacturerCode { get; private set; }

        /// <summary>
        /// Gets the GTIN. See GS1 Global Standard for details
        /// </summary>
        public long Gtin { get; private set; }

        /// <summary>
        /// Gets the firmware major version.
        /// </summary>
        public byte FwMajorVersion { get; private set; }

        /// <summary>
        /// Gets the firmware minor version.
        /// </summary>
        public byte FwMinorVersion { get; private set; }

        /// <summary>
        /// Gets the hardware major version.
        /// </summary>
        public byte HwMajorVersion { get; private set; }

        /// <summary>
        /// Gets the NFC major version.
        /// </summary>
        public byte NfcMajorVersion { get; private set; }

        /// <summary>
        /// Gets the number of memory banks.
        /// </summary>
        public byte MemoryBankCount { get; private set; }

        /// <summary>
        /// Gets the start address of the status register.
        /// </summary>
        public ushort StatusRegisterStartAddress { get; private set; }

        /// <summary>
        /// Gets the start address of the control register .
        /// </summary>
        public ushort ControlRegisterStartAddress { get; private set; }

        /// <summary>
        /// Gets the Start address of protected memory area
        /// </summary>
        public ushort ProtectedMemoryAreaStartAddress { get; private set; }
        #endregion

        #region private members

        /// <summary>
        /// Process and assigns raw bytes to an specific parameters
        /// </summary>
        /// <param name="data">The data.</param>
        private void InterpretData(ByteArray data)
        {
            ManufacturerCode = data[0];
            Gtin = GetGtin(data.Mid(1, 6));
            FwMajorVersion = data[7];
            FwMinorVersion = data[8];
            HwMajorVersion = data[9];
            NfcMajorVersion = data[10];
            MemoryBankCount = data[11];
            StatusRegisterStartAddress = data.GetUshort(12);
            ControlRegisterStartAddress = data.GetUshort(14);
            ProtectedMemoryAreaStartAddress = data.GetUshort(16);
        }

        private long GetGtin(ByteArray data)
        {
            var gtin = 0L;
            for (var i = 0; i < data.Count; ++i)
            {
                gtin = (gtin * 256) + data[i];
            }

            return gtin;
        }

        #endregion
    }
}
