/*
 * Parses advertised BLE device names of controllers and encrypts or decrypts passwords. A name
 * counts as a controller when it starts with either device key; fixed character positions then
 * give type, a state digit, a separator marking the advertising format, and the display name.
 * IDevice extensions pass the device Name to private string helpers, and the password methods
 * resolve ICryptographyService through ServiceUtils on every call.
 */
using System;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Utils;
using Plugin.BLE.Abstractions.Contracts;
using static System.Convert;

namespace Syrovio.Bt.Core.ControllerCommunication
{
    public static class DeviceUtils
    {
        public const char SeparatorCharOld = '_';
        public const char SeparatorCharNew = '-';

        public const string DeviceKey = "Osbt";
        public const string DeviceKeyOld = "Leye";

        /// <summary>
        /// Character offsets in an advertised name: a four-character key at 0, then single
        /// characters for type, state and separator, and the name from 7. Example: "OsbtD3-Hall"
        /// gives type D, state 3, New format and name "Hall".
        /// </summary>
        internal enum AdvStringIndexes
        {
            DeviceKey = 0,
            DeviceType = 4,
            DeviceStates = 5,
            DeviceSeparator = 6,
            DeviceName = 7
        }

        public enum AdvTypeVers
        {
            Unknown = 0,
            Old = 1,
            New = 2
        }

        private static readonly string PwdCryptoKey = "<PWD_CRYPTO_KEY>";

        /// <summary>
        /// Encrypts with the fixed PwdCryptoKey; DecryptPwd uses the same key, so its output
        /// reverses what this returns.
        /// </summary>
        public static byte[] EncryptPwd(string password)
        {
            var bytePassword = password.StringToBytes();
            var encryptedPassword = ServiceUtils.GetService<ICryptographyService>().Encrypt(bytePassword, PwdCryptoKey);
            return encryptedPassword;
        }

        public static string DecryptPwd(byte[] encryptedPwd)
        {
            var byteDecrytedPwd = ServiceUtils.GetService<ICryptographyService>().Decrypt(encryptedPwd, PwdCryptoKey);
            return byteDecrytedPwd.BytesToString();
        }

        public static string DisplayName(this IDevice self)
        {
            return GetCleanDeviceName(self.Name).DecodeName();
        }

        public static ControllerTypes GetControllerType(this IDevice self)
        {
            return GetControllerType(self.Name);
        }

        private static ControllerTypes GetControllerType(string advertisedControllerName)
        {

            if (!IsSyrovioBtController(advertisedControllerName))
        
                return ControllerTypes.Unknown;

            // Any character other than D, S, E, B or R at offset 4 gives Unknown, as does a name
            // without either key.
            switch (advertisedControllerName.ToCharArray()[(int)AdvStringIndexes.DeviceType])
            {
                case 'D':
                    return ControllerTypes.LuxEyeDali;
                case 'S':
                    return ControllerTypes.LuxEyeSwitch;
                case 'E':
                    return ControllerTypes.DaliEcoBt;
                case 'B':
                    return ControllerTypes.DaliAcuBt;
                case 'R':
                    return ControllerTypes.DaliEcoRtcBt;
                default:
                    return ControllerTypes.Unknown;
            }
        }

        private static AdvertisingStatesOfController GetStateInfo(string advertisedControllerName)
        {
            // Obtaining current controller state while scanning depends on advertising format version
            // for SwitchBT advertising format does not contain state code at all
            if (advertisedControllerName?.GetAdvertisingVersion() is AdvTypeVers.New or AdvTypeVers.Old)
                return new AdvertisingStatesOfController((byte)(advertisedControllerName[(int) AdvStringIndexes.DeviceStates] - 48));
            return new AdvertisingStatesOfController(0x01);
        }

        public static AdvTypeVers GetAdvertisingVersion(this string advertisedControllerName)
        {
            const int idx = (int) AdvStringIndexes.DeviceSeparator;

            // Names of six characters or fewer have no separator position and give Unknown.
            if (advertisedControllerName.Length > idx)
            {
                switch (advertisedControllerName.ToCharArray()[idx])
                {
                    case SeparatorCharNew:
                        return AdvTypeVers.New;
                    case SeparatorCharOld:
                        return AdvTypeVers.Old;
                }
            }
            return AdvTypeVers.Unknown;
        }

        public static AdvertisingStatesOfController GetStateInfo(this IDevice self)
        {
            return GetStateInfo(self.Name);
        }

        private static bool IsSyrovioBtController(string advertisedDeviceName)
        {
            // Accepts both the old and the new key prefix; null or empty names are never
            // controllers.
            return !String.IsNullOrEmpty(advertisedDeviceName) && (advertisedDeviceName.StartsWith(DeviceKeyOld) || advertisedDeviceName.StartsWith(DeviceKey));
        }

        private static string GetCleanDeviceName(string advertisedDeviceName)
        {
            string cleanDevName = string.Empty;
            try
            { 
                cleanDevName = string.Empty;
                // Drops the seven-character prefix, so "OsbtD3-Hall" becomes "Hall". Names without
                // a key, null included, pass through unchanged, and an exception leaves the empty
                // string.
                if (IsSyrovioBtController(advertisedDeviceName) && (advertisedDeviceName.Length > 6)) // non-Syrovio devices have different advertising format and sometimes contain 6- length names - skip it.
                {
                    cleanDevName = advertisedDeviceName.Substring(7);
                }
                else
                {
                    cleanDevName = advertisedDeviceName;
                }
            }

            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
            return cleanDevName;
        }
    }
}
