namespace Syrovio.TFTBackend.Nfc2.TagStructures
{
    using Syrovio.TFTBackend.NfcService.NfcDataTypes;

    public class StatusRegister : CrcValidator
    {
        #region properties

        /// <summary>
        /// Gets the ECG access state
        /// </summary>
        public EcgAccess Ecg { get; private set; }

        /// <summary>
        /// Gets the current error status
        /// </summary>
        public byte Error { get; private set; }

        /// <summary>
        /// Gets the reserved byte.
        /// </summary>
        public byte Reserved { get; private set; }

        /// <summary>
        /// ECG access states
        /// </summary>
        public enum EcgAccess
        {
            NotRead = 0,
            EcgOff = 1,
            EcgOn = 2,
            InvalidState = 3
        }

        #endregion

        #region structure constructor
        
        /// <summary>
        /// Initializes a new instance of the <see cref="StatusRegister"/> class.
        /// </summary>
        public StatusRegister()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StatusRegister"/> class.
        /// </summary>
        /// <param name="data">The data.</param>
        public StatusRegister(ByteArray data) : base(data)
        {
            InterpretData(data);
        }
        #endregion

        #region private members

        private void InterpretData(ByteArray data)
        {
            Ecg = GetStatusEcg(data[0]);
            Error = GetStatusError(data[0]);
            Reserved = data[1];
        }

        private EcgAccess GetStatusEcg(byte status)
        {
            if ((status & 0xF0) == 0xA0)
            {
                return EcgAccess.EcgOn;
            }

            if ((status & 0xF0) == 0x00)
            {
                return EcgAccess.EcgOff;
            }

            return EcgAccess.InvalidState;
        }

        private byte GetStatusError(byte status)
        {
            return (byte)(status & 0x0F);
        }
        #endregion
    }
}
