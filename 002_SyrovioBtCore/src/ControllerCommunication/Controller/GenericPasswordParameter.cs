/*
 * Stores a password as a fixed-size byte package. Byte 0 is a flag and the remaining bytes hold
 * the encrypted password. SetValue encrypts the string, writes the flag, and copies the bytes in
 * after it. GetValue returns an empty string when the flag is NoPassword; otherwise it decrypts
 * the payload.
 */
using System;
using System.Linq;
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.FirmwareUpdate;
using Syrovio.Bt.Core.Utils;

namespace Syrovio.Bt.Core.ControllerCommunication.Controller
{
    /// <summary>
    /// Abstract parameter for both admin passwords and user passwords.
    /// in the BLE package, the password value field is only 16 bytes in size.
    /// the first byte of the BLE package is teh so called action value
    /// the password value it self seems to be allowed to contain everything.
    /// </summary>
    public abstract class GenericPasswordParameter :
        PcsParameter<string>
    {
        /// <summary>
        /// Totals 17 bytes: index 0 holds the flag and indices 1 to 16 hold the password bytes.
        /// </summary>
        private const int PackageSize = 8 + 1 + 8;
        private const byte NoPassword = 0;
        private const byte HasPassword = 1;
        private const string InvalidValueTypeMessage = "Value must be a String";

        /// <summary>
        /// Stays false until Data has been allocated, so a SetValue call made before that point
        /// returns without touching the buffer.
        /// </summary>
        private readonly bool _isInitialized;

        protected GenericPasswordParameter(
            IPcsParameterHandler parameterHandler,
            ControllerInfoPropertyIds propertyId)
            : base(
                  new ParameterMetaData(
                      TopicIds.ControllerInfo,
                      (byte)propertyId,
                      PropertyType.Medium,
                      nameof(StatusPackage),
                      StopConditions.None,
                      8),
                  parameterHandler,
                  String.Empty)
        {
            // Only the admin and user password ids are accepted; any other id fails construction.
            if (propertyId != ControllerInfoPropertyIds.AdminPassword &&
                propertyId != ControllerInfoPropertyIds.UserPassword)
            {
                throw new InvalidOperationException("Password type must be AdminPassword or UserPassword.");
            }

            Data = new byte[PackageSize];
            _isInitialized = true;
        }


        protected override object GetValue(Type type)
        {
            if (type != typeof(String))
            {
                throw new InvalidOperationException(InvalidValueTypeMessage);
            }

            var value = String.Empty;
            if (Data[0] == NoPassword)
            {
                return value;
            }

            // If decryption throws, the payload bytes are converted to a string directly instead.
            try
            {
                value = DeviceUtils.DecryptPwd(Data.Skip(1).ToArray());
            }
            catch(Exception)
            {
                value = StringUtils.BytesToString(Data.Skip(1).ToArray());
            }

            return value;
        }

        protected override void SetValue(object value)
        {
            if (!_isInitialized)
            {
                return;
            }

            if (!(value is string))
            {
                throw new InvalidOperationException(InvalidValueTypeMessage);
            }

            var password = (string)value;

            var passwordBytes = DeviceUtils.EncryptPwd(password);

            // A null or empty password stores flag 0, which makes GetValue return String.Empty
            // without decrypting.
            Data[0] = string.IsNullOrEmpty(password) ? NoPassword : HasPassword;
            // Bytes past the copied length keep their previous contents; Array.Copy throws if the
            // encrypted bytes exceed the 16 bytes after the flag.
            System.Array.Copy(passwordBytes, 0, Data, 1, passwordBytes.Length);
        }
    }
}
