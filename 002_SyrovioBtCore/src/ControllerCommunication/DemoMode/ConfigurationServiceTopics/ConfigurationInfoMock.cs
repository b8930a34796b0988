/*
 * Simulates the Name and Description properties of the configuration-info topic for demo
 * controllers, keeping their byte values in the storage of the controller mock. Init seeds both
 * from the default configuration, and ReadProperty and WriteProperty then return or replace those
 * stored bytes. IsSimulated names the same two ids, and every method returns false for any other
 * id.
 */
using System;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters;
using Syrovio.Bt.Core.ControllerCommunication.Controller.Configuration;
using Syrovio.Bt.Core.ControllerCommunication.DemoMode.Characteristics;
using Syrovio.Bt.Core.ControllerCommunication.DemoMode.Controllers;
using Syrovio.Bt.Core.Utils;

namespace Syrovio.Bt.Core.ControllerCommunication.DemoMode.ConfigurationServiceTopics
{
    public static class ConfigurationInfoMock
    {
        /// <summary>
        /// Topic id under which every value in this class is stored and looked up.
        /// </summary>
        private static TopicIds _topicId = TopicIds.ConfigurationInfo;

        /// <summary>
        /// Init keeps at most this many characters of the name and at most DescriptionMaxLength
        /// characters of the description.
        /// </summary>
        private const int NameMaxLength = 16;
        private const int DescriptionMaxLength = 64;

        /// <summary>
        /// The answer depends on the property id alone; propertyType is not consulted.
        /// </summary>
        public static bool IsSimulated(
            byte propertyId,
            PropertyType propertyType)
        {
            switch ((ConfigurationInfoPropertyIds) propertyId)
            {
                case ConfigurationInfoPropertyIds.Name:
                case ConfigurationInfoPropertyIds.Description:
                    return true;
            }
            return false;
        }

        public static void Init(ControllerDataMock ctrlData)
        {
            var conf = ctrlData.DefaultConfiguration;
            // Math.Min keeps Substring in range: a 20-character name becomes its first 16
            // characters, while a 10-character name is kept whole.
            var name = conf.Name.Substring(0, Math.Min(conf.Name.Length, NameMaxLength));
            var description = conf.Description.Substring(0, Math.Min(conf.Description.Length, DescriptionMaxLength));
            // Values are stored as the bytes StringToBytes produces, and ReadProperty later
            // returns those bytes unchanged.
            ctrlData.SetDataForTopicIdAndPropertyId(_topicId, (byte) ConfigurationInfoPropertyIds.Name, name.StringToBytes());
            ctrlData.SetDataForTopicIdAndPropertyId(_topicId, (byte) ConfigurationInfoPropertyIds.Description, description.StringToBytes());
        }

        public static bool ReadProperty(
            ConfigurationCharacteristicMock charMock,
            byte propertyId,
            ref byte[] dataValue)
        {
            switch ((ConfigurationInfoPropertyIds) propertyId)
            {
                case ConfigurationInfoPropertyIds.Name:
                case ConfigurationInfoPropertyIds.Description:
                    dataValue = charMock.GetDataForTopicIdAndPropertyId(_topicId, propertyId);
                    return true;
            }
            return false;
        }

        public static bool WriteProperty(
            ConfigurationCharacteristicMock charMock,
            byte propertyId,
            byte[] dataValue)
        {
            switch ((ConfigurationInfoPropertyIds) propertyId)
            {
                case ConfigurationInfoPropertyIds.Name:
                case ConfigurationInfoPropertyIds.Description:
                    // The bytes are stored as given, with no length limit like the one Init
                    // applies.
                    charMock.SetDataForTopicIdAndPropertyId(_topicId, propertyId, dataValue);
                    return true;
            }
            return false;
        }
    }
}
