namespace Syrovio.TFTBackend.Nfc2.TagStructures
{
    using System;

    using Syrovio.TFTBackend.Nfc2.Contracts;
    using Syrovio.TFTBackend.NfcService.NfcDataTypes;

    public class ControlRegister : CrcValidator, IWritable
    {
        #region structure constructor
        
        /// <summary>
        /// Initializes a new instance of the <see cref="ControlRegister"/> class.
        /// </summary>
        public ControlRegister()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ControlRegister"/> class.
        /// </summary>
        /// <param name="data">The data.</param>
        public ControlRegister(ByteArray data) : base(data)
        {
            InterpretData(data);
        }
        #endregion

        #region properties

        /// <summary>
        /// Gets the Current accumulated burn hours.
        /// </summary>
        public uint Prr
        {
            get { return _prr; }
            set
            {
                if (_prr != value)
                {
                    IsModified = true;
                    _prr = value;
                }
            }
        }

        /// <summary>
        /// Gets the Current usage (in hours)
        /// </summary>
        public uint Urr
        {
            get { return _urr; }
            set
            {
                if (_urr != value)
                {
                    IsModified = true;
                    _urr = value;
                }
            }
        }

        /// <summary>
        /// Gets the Local color selection according to the inserted LED module (represents enum SelectedLocalColor)
        /// </summary>
        public byte Mlr
        {
            get { return _mlr; }
            set
            {
                if (_mlr != value)
                {
                    IsModified = true;
                    _mlr = value;
                }
            }
        }


        /// <summary>
        /// Indication flag for modification
        /// </summary>
        public bool IsModified { get; set; }

        #endregion

        #region public methods

        /// <summary>
        /// Gets the memory area.
        /// </summary>
        /// <returns>Array of committed bytes</returns>
        public ByteArray GetMemoryArea()
        {
            var data = new ByteArray();

            data.AddUInt32(Prr);
            data.AddUInt32(Urr);
            data.Add(Mlr);

            CalculatedCrc = CalcCrc16CcittFalse(data, data.Count);
            data.AddUshort(CalculatedCrc);

            return data;
        }

        #endregion

        #region private members

        /// <summary>
        /// Process and assigns raw bytes to an specific parameters
        /// </summary>
        /// <param name="data"></param>
        private void InterpretData(ByteArray data)
        {
            Prr = data.GetUInt32(0);
            Urr = data.GetUInt32(4);
            Mlr = (byte)data[8];
            IsModified = false;
        }

        /// <summary>
        /// The prr
        /// </summary>
        private uint _prr;

        /// <summary>
        /// The urr
        /// </summary>
        private uint _urr;

        /// <summary>
        /// The mlr
        /// </summary>
        private byte _mlr;
        #endregion
    }
}
