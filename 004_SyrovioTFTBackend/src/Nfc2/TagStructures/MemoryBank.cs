namespace Syrovio.TFTBackend.Nfc2.TagStructures
{
    using System;

    using Syrovio.TFTBackend.Nfc2.Contracts;
    using Syrovio.TFTBackend.NfcService.NfcDataTypes;

    public class MemoryBank : CrcValidator, IWritable
    {
        #region properties

        /// <summary>
        /// Gets a value indicating whether the value was modified.
        /// </summary>
        public bool IsModified { get; set; }

        /// <summary>
        /// Gets or sets the content id of the memory bank, as its table of content entry gives it.
        /// </summary>
        public byte MpcId { get; set; }

        /// <summary>
        /// Gets or sets the memory bank data.
        /// </summary>
        public ByteArray Data
        {
            get { return _data; }
            set
            {
                if (_data != value)
                {
                    IsModified = true;
                    _data = value;
                }
            }
        }
        #endregion

        #region structure constructor
        
        /// <summary>
        /// Initializes a new instance of the <see cref="MemoryBank" /> class.
        /// </summary>
        public MemoryBank()
        {
            Data = new ByteArray();
            IsModified = false;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MemoryBank" /> class.
        /// </summary>
        /// <param name="data">CRC and raw data. You should count with data length bytes + 2 bytes for CRC! </param>
        public MemoryBank(ByteArray data)
            : base(data)
        {
            Data = data.Left(data.Count - 2);
            IsModified = false;
        }

        #endregion

        /// <summary>
        /// Gets the memory area.
        /// </summary>
        /// <returns>Array of committed bytes</returns>
        public ByteArray GetMemoryArea()
        {
            var bytesToCommit = new ByteArray(Data);

            var crc = CalcCrc16CcittFalse(bytesToCommit, bytesToCommit.Count);
            bytesToCommit.AddUshort(crc);

            return bytesToCommit;
        }

        #region write interface

        /// <summary>
        /// Clones the MemoryBank.
        /// </summary>
        /// <returns></returns>
        public MemoryBank Clone()
        {
            return new MemoryBank()
            {
                Data = new ByteArray(this.Data)
            };
        }

        /// <summary>
        /// Status of data.
        /// </summary>
        /// <returns>True if data is empty otherwise false</returns>
        public bool IsDataEmpty()
        {
            if (_data.Count <= 0)
            {
                return true;
            }

            return false;
        }

        #endregion

        private ByteArray _data;
    }
}
