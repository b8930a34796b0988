using System;
using System.Collections.Generic;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters;
using Syrovio.Bt.Core.ControllerCommunication.Controller;
using Syrovio.Bt.Core.ControllerCommunication.Controller.Configuration;

namespace Syrovio.Bt.Core.ControllerCommunication.DemoMode.Controllers
{
    /// <summary>
    /// The state of a simulated controller: its identity, the topic/property store that the property
    /// characteristics read and write (seeded from <see cref="DefaultConfiguration"/> by the topic mocks),
    /// its light and its virtual field devices.
    /// </summary>
    public class ControllerDataMock
    {
        private const int DefaultPropertySize = 4;
        private const int LightStatusGroupsSize = 13;
        private const int GroupsCount = 4;

        private readonly Dictionary<(TopicIds, byte), byte[]> _properties = new Dictionary<(TopicIds, byte), byte[]>();
        private readonly DateTime _switchOnTime = DateTime.Now;

        public ControllerDataMock(ControllerTypes controllerType, string controllerName, bool isFactoryNew)
        {
            ControllerType = controllerType;
            ControllerName = controllerName;
            IsFactoryNew = isFactoryNew;
            ControllerFwVersion = new Version(1, 0, 0);
            ControllerHwVersion = new Version(1, 0, 0);
            DefaultConfiguration = new Configuration(controllerType, ControllerFwVersion);
            VirtualDevices = new VirtualDevicesSimulator(controllerType);
            ScenesDataMock = new ScenesDataMock();
            GroupingState = GroupingState.Disabled;
            AddressingState = AddressingState.NotRunning;
            LightLevel = 100;
            TwLevel = 2700;
        }

        public ControllerTypes ControllerType { get; }

        public string ControllerName { get; }

        public bool IsFactoryNew { get; }

        public Version ControllerFwVersion { get; }

        public Version ControllerHwVersion { get; }

        public Configuration DefaultConfiguration { get; }

        public VirtualDevicesSimulator VirtualDevices { get; }

        public ScenesDataMock ScenesDataMock { get; }

        /// <summary>
        /// Curve packages, timers and curve groups of the curves/timers topic, by the key that topic mock gives them.
        /// </summary>
        public Dictionary<int, byte[]> CurvesTimersData { get; } = new Dictionary<int, byte[]>();

        public GroupingState GroupingState { get; set; }

        public AddressingState AddressingState { get; set; }

        /// <summary>
        /// Light level (percent, 0 is off; the app reads and writes it as the percent its slider shows) as last written to the levels characteristic.
        /// </summary>
        public byte LightLevel { get; set; }

        /// <summary>
        /// Colour temperature as last written to the levels characteristic.
        /// </summary>
        public ushort TwLevel { get; set; }

        /// <summary>
        /// The errors the controller reports, a bit per ErrorIndex (the demo controller has none).
        /// </summary>
        public byte ControllerErrors { get; set; }

        public uint ElapsedTimeAfterSwitchOnInMinute => (uint)(DateTime.Now - _switchOnTime).TotalMinutes;

        /// <summary>
        /// The value of a property; a property that was never written reads as zeros.
        /// </summary>
        public byte[] GetDataForTopicIdAndPropertyId(TopicIds topicId, byte propertyId)
        {
            return _properties.TryGetValue((topicId, propertyId), out var data) ? data : new byte[DefaultPropertySize];
        }

        public void SetDataForTopicIdAndPropertyId(TopicIds topicId, byte propertyId, byte[] data)
        {
            _properties[(topicId, propertyId)] = data;
        }

        /// <summary>
        /// Light status of the groups: byte 0 the bitmask of the groups that are on, then per group
        /// the level and the colour temperature (high byte first). All groups follow the controller's light.
        /// </summary>
        public byte[] GetLightStatusGroupsBytes()
        {
            var data = new byte[LightStatusGroupsSize];
            data[0] = (byte)(LightLevel != 0 ? (1 << GroupsCount) - 1 : 0);
            for (var i = 0; i < GroupsCount; i++)
            {
                data[1 + 3 * i] = LightLevel;
                data[2 + 3 * i] = (byte)(TwLevel >> 8);
                data[3 + 3 * i] = (byte)TwLevel;
            }

            return data;
        }
    }
}
