/*
 * Seeds the controller-info properties of the simulated controller from its name, type, versions
 * and factory-new flag, and serves reads and writes on that store. Reads answer ids up to BtModule
 * and build the medium bulk page from the stored version and password arrays; writes accept only
 * the name, description, passwords and two state flags.
 */
using System;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters;
using Syrovio.Bt.Core.ControllerCommunication.DemoMode.Characteristics;
using Syrovio.Bt.Core.ControllerCommunication.DemoMode.Controllers;
using Syrovio.Bt.Core.Utils;

namespace Syrovio.Bt.Core.ControllerCommunication.ConfigurationServiceTopics
{
    /// <summary>
    /// Controller info topic of the simulated controller: identity, versions (4 bytes: build low, build high,
    /// minor, major), name, description, passwords (17 bytes, byte 0 tells whether one is set), flags, and the
    /// medium bulk page (hardware version, firmware version, password flags).
    /// </summary>
    public static class ControllerInfoMock
    {
        private static TopicIds _topicId = TopicIds.ControllerInfo;

        private const int NameMaxLength = 16;
        private const int PasswordPackageSize = 17;
        private const int BulkPackageSize = 17;

        public static void Init(ControllerDataMock ctrlData)
        {
            // Keeps at most the first 16 characters of the name; shorter names stay whole.
            var name = ctrlData.ControllerName.Substring(0, Math.Min(ctrlData.ControllerName.Length, NameMaxLength));

            // The serial is DEMO plus the controller type as a four-digit number, so a type of 3
            // gives DEMO0003.
            Set(ctrlData, ControllerInfoPropertyIds.SerialNumber, $"DEMO{(int)ctrlData.ControllerType:D4}".StringToBytes());
            Set(ctrlData, ControllerInfoPropertyIds.GTIN, "0000000000000".StringToBytes());
            Set(ctrlData, ControllerInfoPropertyIds.HwVersion, VersionToBytes(ctrlData.ControllerHwVersion));
            Set(ctrlData, ControllerInfoPropertyIds.FwVersion, VersionToBytes(ctrlData.ControllerFwVersion));
            // The Bluetooth module entry reports the firmware version.
            Set(ctrlData, ControllerInfoPropertyIds.BtModule, VersionToBytes(ctrlData.ControllerFwVersion));
            Set(ctrlData, ControllerInfoPropertyIds.Name, name.StringToBytes());
            Set(ctrlData, ControllerInfoPropertyIds.Description, new byte[0]);
            // All-zero password packages: a zero in byte 0 is what the bulk page reads as no
            // password set.
            Set(ctrlData, ControllerInfoPropertyIds.UserPassword, new byte[PasswordPackageSize]);
            Set(ctrlData, ControllerInfoPropertyIds.AdminPassword, new byte[PasswordPackageSize]);
            Set(ctrlData, ControllerInfoPropertyIds.UserPasswordLockedState, false.ToBytes(4));
            Set(ctrlData, ControllerInfoPropertyIds.FactoryNewState, ctrlData.IsFactoryNew.ToBytes(4));
            Set(ctrlData, ControllerInfoPropertyIds.IsInNetwork, false.ToBytes(4));
        }

        public static bool IsSimulated(byte propertyId, PropertyType propertyType)
        {
            // Ids up to BtModule are answered; the property type does not change the result.
            return propertyId <= (byte)ControllerInfoPropertyIds.BtModule;
        }

        public static bool ReadProperty(ConfigurationCharacteristicMock charMock, byte propertyId, ref byte[] dataValue)
        {
            if (!IsSimulated(propertyId, charMock.PropertyType))
            {
                return false;
            }

            // the medium read of property 10 is the bulk page, the short one the network flag
            if (propertyId == (byte)ControllerInfoPropertyIds.Bulk && charMock.PropertyType == PropertyType.Medium)
            {
                // Page layout: bytes 0-3 hold the hardware version, bytes 4-7 the firmware
                // version, and byte 8 sets bit 0 when an admin password is set and bit 1 when a
                // user password is set. With both set, byte 8 is 0x03; the remaining bytes stay
                // zero.
                dataValue = new byte[BulkPackageSize];
                charMock.GetDataForTopicIdAndPropertyId(_topicId, (byte)ControllerInfoPropertyIds.HwVersion).CopyTo(dataValue, 0);
                charMock.GetDataForTopicIdAndPropertyId(_topicId, (byte)ControllerInfoPropertyIds.FwVersion).CopyTo(dataValue, 4);
                var adminPasswordSet = charMock.GetDataForTopicIdAndPropertyId(_topicId, (byte)ControllerInfoPropertyIds.AdminPassword)[0] != 0;
                var userPasswordSet = charMock.GetDataForTopicIdAndPropertyId(_topicId, (byte)ControllerInfoPropertyIds.UserPassword)[0] != 0;
                dataValue[8] = (byte)((adminPasswordSet ? 0x01 : 0) | (userPasswordSet ? 0x02 : 0));
                return true;
            }

            dataValue = charMock.GetDataForTopicIdAndPropertyId(_topicId, propertyId);
            return true;
        }

        public static bool WriteProperty(ConfigurationCharacteristicMock charMock, byte propertyId, byte[] dataValue)
        {
            switch ((ControllerInfoPropertyIds)propertyId)
            {
                case ControllerInfoPropertyIds.Name:
                case ControllerInfoPropertyIds.UserPassword:
                case ControllerInfoPropertyIds.AdminPassword:
                case ControllerInfoPropertyIds.Description:
                case ControllerInfoPropertyIds.UserPasswordLockedState:
                case ControllerInfoPropertyIds.FactoryNewState:
                    // Stores the payload as written, with no length check, so a later read returns
                    // it unchanged.
                    charMock.SetDataForTopicIdAndPropertyId(_topicId, propertyId, dataValue);
                    return true;
            }

            // identity and versions are read-only
            return false;
        }

        private static void Set(ControllerDataMock ctrlData, ControllerInfoPropertyIds propertyId, byte[] data)
        {
            ctrlData.SetDataForTopicIdAndPropertyId(_topicId, (byte)propertyId, data);
        }

        /// <summary>
        /// System.Version reports -1 for an unset build, which is clamped to 0. The build keeps its
        /// low 16 bits and minor and major their low byte: Version 2.3.260 gives 0x04, 0x01, 3, 2,
        /// and Version 1.0 gives 0, 0, 0, 1.
        /// </summary>
        private static byte[] VersionToBytes(Version version)
        {
            var build = Math.Max(version.Build, 0);
            return new[] { (byte)build, (byte)(build >> 8), (byte)version.Minor, (byte)version.Major };
        }
    }
}
