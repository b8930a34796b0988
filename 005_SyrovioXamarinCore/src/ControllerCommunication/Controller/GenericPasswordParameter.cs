/*
 * Keeps a controller password in a 17-byte buffer. The first byte flags whether a password is set,
 * and the following bytes hold the output of DeviceUtils.EncryptPwd. Reading returns an empty
 * string when the flag says none; otherwise it decrypts the bytes after the flag, and if
 * decryption throws it falls back to converting the whole buffer. The two subclasses only choose
 * the admin or user property id, and the constructor rejects any other id.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Syrovio.Xamarin.Core.Common.Utils;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.FirmwareUpdate;

namespace Syrovio.Xamarin.Core.ControllerCommunication.Controller
{
    /// <summary>
    /// GenericPasswordParameter aka AdminPassword and UserPassword
    /// </summary>
    public abstract class GenericPasswordParameter : PcsParameter<string>
    {
        #region constants
        /// <summary>
        /// One flag byte plus 16 bytes for the encrypted password; an encrypted result longer than
        /// 16 bytes makes Array.Copy throw.
        /// </summary>
        private const int PackageSize = 17;

        private const byte NoPassword = 0;
        private const byte HasPassword = 1;

        private const string InvalidValueTypeMessage = "Value must be a String";
        #endregion

        /// <summary>
        /// Set as the last constructor step. Until then SetValue returns without touching Data, so
        /// a call that arrives during base construction, before the buffer is allocated, does
        /// nothing.
        /// </summary>
        private readonly bool _isInitialized;

        #region c'tor
        protected GenericPasswordParameter(IPcsParameterHandler parameterHandler, ControllerInfoPropertyIds propertyId)
            : base(new ParameterMetaData(TopicIds.ControllerInfo, (byte)propertyId, PropertyType.Medium, typeof(StatusPackage).Name, StopCondition.None, 8),
            parameterHandler, string.Empty)
        {
            if (propertyId != ControllerInfoPropertyIds.AdminPassword && propertyId != ControllerInfoPropertyIds.UserPassword)
            {
                throw new InvalidOperationException(string.Format("Password type must be {0} or {1}.", "AdminPassword", "UserPassword"));
            }
            // A fresh all-zero buffer has the NoPassword flag, so GetValue yields an empty string
            // until a password is set.
            Data = new byte[PackageSize];
            _isInitialized = true;
        }
        #endregion

        protected override object GetValue(Type type)
        {
            if (type != typeof(string))
            {
                throw new InvalidOperationException(InvalidValueTypeMessage);
            }

            string value = string.Empty;

            if (Data[0] == NoPassword)
            {
                return value;
            }

            try
            {
                // Skip(1) drops the flag byte so only the encrypted part is decrypted.
                value = DeviceUtils.DecryptPwd(Data.Skip(1).ToArray());
            }
            catch (Exception)
            {
                // just for the case we'are not able to decrypt...
                value = StringUtils.BytesToString(Data);
            }

            return value;
        }

        protected override void SetValue(object value)
        {
            if (!_isInitialized)
            {
                //don't set parameter when container is not yet finished initializing
                return;
            }

            if (!(value is String))
            {
                throw new InvalidOperationException(InvalidValueTypeMessage);
            }

            var pwd = (string)value;
            var cryptedPwd = DeviceUtils.EncryptPwd(pwd);

            // An empty or null input clears the flag, so later reads return an empty string
            // without decrypting.
            Data[0] = string.IsNullOrEmpty(pwd) ? NoPassword : HasPassword;
            Array.Copy(cryptedPwd, 0, Data, 1, cryptedPwd.Length);
        }
    }

    /// <summary>
    /// AdminPasswordParameter
    /// </summary>
    public class AdminPasswordParameter : GenericPasswordParameter
    {
        public AdminPasswordParameter(IPcsParameterHandler parameterHandler)
            : base(parameterHandler, ControllerInfoPropertyIds.AdminPassword)
        {
        }
    }

    /// <summary>
    /// UserPasswordParameter
    /// </summary>
    public class UserPasswordParameter : GenericPasswordParameter
    {
        public UserPasswordParameter(IPcsParameterHandler parameterHandler)
            : base(parameterHandler, ControllerInfoPropertyIds.UserPassword)
        {
        }
    }
}
