using System;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters;
using Syrovio.Bt.Core.ControllerCommunication.DemoMode.Controllers;

namespace Syrovio.Bt.Core.ControllerCommunication.DemoMode.Characteristics
{
    /// <summary>
    /// Base of the property characteristics of the configuration service (short, medium, long):
    /// a package is byte 0 topic, byte 1 property, byte 2 flags, then the header rest and the data;
    /// the topic mocks answer reads from, and take writes into, the controller's property store.
    /// </summary>
    public abstract class ConfigurationCharacteristicMock : CharacteristicMock
    {
        protected abstract int HeaderSize { get; }

        protected abstract int DataSize { get; }

        public abstract PropertyType PropertyType { get; }

        public ControllerDataMock ControllerData { get; }

        protected ConfigurationCharacteristicMock(Guid id, string name, ControllerDataMock controllerData,
            bool isReadable, bool isWritable, bool isIndicateable)
            : base(id, name, isReadable, isWritable, isIndicateable)
        {
            ControllerData = controllerData;
        }

        public byte[] GetDataForTopicIdAndPropertyId(TopicIds topicId, byte propertyId)
        {
            return ControllerData.GetDataForTopicIdAndPropertyId(topicId, propertyId);
        }

        public void SetDataForTopicIdAndPropertyId(TopicIds topicId, byte propertyId, byte[] data)
        {
            ControllerData.SetDataForTopicIdAndPropertyId(topicId, propertyId, data);
        }
    }
}
