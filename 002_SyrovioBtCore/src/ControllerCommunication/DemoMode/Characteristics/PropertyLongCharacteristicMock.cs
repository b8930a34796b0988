/*
 * Simulates the Property Long characteristic. Each write carries an 8-byte header. Properties that
 * the ControllerInfo and ConfigurationInfo topic mocks do not simulate are stored raw. Read
 * requests build the full value from the topic mock and leave one package of it in Value for the
 * next read. Write requests assemble packages in a buffer kept between writes and hand the whole
 * buffer to the topic mock after every package.
 */
using System;
using System.Linq;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters;
using Syrovio.Bt.Core.ControllerCommunication.ConfigurationServiceTopics;
using Syrovio.Bt.Core.ControllerCommunication.DemoMode.ConfigurationServiceTopics;
using Syrovio.Bt.Core.ControllerCommunication.DemoMode.Controllers;
using Syrovio.Bt.Core.Utils;

namespace Syrovio.Bt.Core.ControllerCommunication.DemoMode.Characteristics
{
    /// <summary>
    /// Property Long: 8-byte header (topic, property, flags, package size, 4-byte address) and a package of
    /// package-size bytes of the value at that address. A read answers one package and sets the "more packets"
    /// flag (bit 3) while the value goes on; a write puts the package at its address in the value.
    /// </summary>
    public class PropertyLongCharacteristicMock : ConfigurationCharacteristicMock
    {
        private const int PackageSizeIndex = 3;
        private const int AddressIndex = 4;
        private const byte StatusValid = 0x02;
        private const byte StatusMorePackets = 0x08;

        /// <summary>
        /// Persists across writes so that a value sent in several packages can be assembled; a
        /// package at address 0 starts it over.
        /// </summary>
        private byte[] _writeBuffer = new byte[0];

        protected override int HeaderSize => 8;

        /// <summary>
        /// 256 minus the 8-byte header leaves 248 data bytes per package.
        /// </summary>
        protected override int DataSize => 256 - HeaderSize;

        public override BleParameters.PropertyType PropertyType { get => BleParameters.PropertyType.Long; }

        public PropertyLongCharacteristicMock(ControllerDataMock controllerData) :
            base(UuidRegistry.Gatt.Characteristic.PropertyLong, "PropertyLongCharacteristic", controllerData,
                isReadable: true,
                isWritable: true,
                isIndicateable: false)
        {
        }

        public override void Write(byte[] data)
        {
            // Header fields are parsed first; a write shorter than eight bytes makes BitConverter
            // throw before anything is stored.
            BleParameters.TopicIds topicId = (BleParameters.TopicIds)data[0];
            byte propertyId = data[1];
            byte control = data[2];
            byte packageSize = data[PackageSizeIndex];
            int address = (int)BitConverter.ToUInt32(data, AddressIndex);

            if (!IsCharacteristicSimulated(topicId, propertyId))
            {
                base.Write(data);
                return;
            }

            // Bit 0 of the flags clear marks a read request. For a 300-byte value, address 0 and
            // size 248 answer 248 bytes with flags 0x0A, since 248 < 300. Address 248 then answers
            // the remaining 52 bytes with flags 0x02, since 496 is not below 300. When the topic
            // mock has no answer, Value is left unchanged.
            if ((control & 0x01) == 0)
            {
                var value = new byte[0];
                if (PrepareAnswer(topicId, propertyId, ref value))
                {
                    var package = value.Skip(address).Take(packageSize).ToArray();
                    Value = data.Take(HeaderSize).Concat(package).ToArray();
                    Value[2] = (byte)(StatusValid | (address + packageSize < value.Length ? StatusMorePackets : 0));
                }
                return;
            }

            // a value comes in packages; each one lands at its address, the first one starts a new value
            var packageData = data.Skip(HeaderSize).Take(packageSize).ToArray();
            // Example: a 248-byte package at address 0 gives a 248-byte buffer, and a 52-byte
            // package at address 248 then grows it to 300 bytes. The topic mock receives the
            // partial buffer after each package, and its result is not used.
            var buffer = address == 0 ? new byte[0] : _writeBuffer;
            _writeBuffer = new byte[Math.Max(buffer.Length, address + packageData.Length)];
            buffer.CopyTo(_writeBuffer, 0);
            packageData.CopyTo(_writeBuffer, address);
            WriteCommand(topicId, propertyId, _writeBuffer);
        }

        /// <summary>
        /// Only the ControllerInfo and ConfigurationInfo topics can be simulated; each asks its
        /// topic mock whether the property is handled for the Long property type.
        /// </summary>
        private bool IsCharacteristicSimulated(BleParameters.TopicIds topicId, byte propertyId)
        {
            switch (topicId)
            {
                case BleParameters.TopicIds.ControllerInfo:
                    return ControllerInfoMock.IsSimulated(propertyId, PropertyType);
                case BleParameters.TopicIds.ConfigurationInfo:
                    return ConfigurationInfoMock.IsSimulated(propertyId, PropertyType);
                default:
                    return false;
            }
        }

        private bool PrepareAnswer(BleParameters.TopicIds topicId, byte propertyId, ref byte[] dataAnswer)
        {
            switch (topicId)
            {
                case BleParameters.TopicIds.ControllerInfo:
                    return ControllerInfoMock.ReadProperty(this, propertyId, ref dataAnswer);
                case BleParameters.TopicIds.ConfigurationInfo:
                    return ConfigurationInfoMock.ReadProperty(this, propertyId, ref dataAnswer);
                default:
                    return false;
            }
        }

        private bool WriteCommand(BleParameters.TopicIds topicId, byte propertyId, byte[] dataValue)
        {
            switch (topicId)
            {
                case BleParameters.TopicIds.ControllerInfo:
                    return ControllerInfoMock.WriteProperty(this, propertyId, dataValue);
                case BleParameters.TopicIds.ConfigurationInfo:
                    return ConfigurationInfoMock.WriteProperty(this, propertyId, dataValue);
                default:
                    return false;
            }
        }
    }
}
