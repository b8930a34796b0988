/*
 * Simulates a controller's configuration-parameter topic in demo mode by keeping one byte array
 * per property id in a mock data store. Init seeds that store from the controller's default
 * configuration. IsSimulated reports which property ids are answered here. ReadProperty and
 * WriteProperty then serve requests through a characteristic mock. Plain ids read or write their
 * stored entry directly. The two bulk ids pack or unpack many entries into one buffer, chosen by
 * the characteristic's PropertyType, and the behaviour ids go to the virtual devices instead of
 * the store.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Syrovio.Bt.Core.Models.Enums;
using Syrovio.Bt.Core.Models.FieldDevice;
using Syrovio.Bt.Core.ControllerCommunication.Controller.Configuration;
using Syrovio.Bt.Core.ControllerCommunication.DemoMode.Controllers;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters;
using Syrovio.Bt.Core.ControllerCommunication.DemoMode.Characteristics;
using Syrovio.Bt.Core.Utils;

namespace Syrovio.Bt.Core.ControllerCommunication.DemoMode.ConfigurationServiceTopics
{
    public static class ConfigurationParameterMock
    {
        #region Fields

        /// <summary>
        /// Every store access in this class is keyed by this topic plus a property id. It is never
        /// reassigned here, so all entries written by Init, WriteProperty and the bulk helpers
        /// share one topic.
        /// </summary>
        private static TopicIds _topicId = TopicIds.ConfigurationParameter;

        #endregion Fields

        #region Public methods

        /// <summary>
        /// Seeds one stored entry per property id so that later reads of plain ids have data to
        /// return. It has to run before ReadProperty, and especially before a Medium bulk read,
        /// which takes the first byte of every id below 16.
        /// </summary>
        public static void Init(ControllerDataMock ctrlData)
        {

            // All seeded values except the fixed constants below come from this default
            // configuration object, so changing defaults there changes what demo reads return.
            var config = ctrlData.DefaultConfiguration;

            // Each value goes through ToBytes(4). This matches the four-byte entries that
            // BulkWriteByte and BulkWrite2Byte build by padding, so bulk and single writes leave
            // entries of the same length.
            ctrlData.SetDataForTopicIdAndPropertyId(_topicId, (byte)ConfigurationParameterPropertyIds.LsAutomaticSwitchOff, config.LsAutomaticSwitchOff.ToBytes(4));
            ctrlData.SetDataForTopicIdAndPropertyId(_topicId, (byte)ConfigurationParameterPropertyIds.LsAutomaticSwitchOn, config.LsAutomaticSwitchOn.ToBytes(4));
            ctrlData.SetDataForTopicIdAndPropertyId(_topicId, (byte)ConfigurationParameterPropertyIds.MdAutomaticSwitchOn, config.MdAutomaticSwitchOn.ToBytes(4));
            ctrlData.SetDataForTopicIdAndPropertyId(_topicId, (byte)ConfigurationParameterPropertyIds.StandByLevelState, config.StandByLevelState.ToBytes(4));
            ctrlData.SetDataForTopicIdAndPropertyId(_topicId, (byte)ConfigurationParameterPropertyIds.StandByLevel, config.StandByLevel.ToBytes(4));
            // Enum-typed settings are cast to byte before conversion, so only their low byte value
            // is encoded even though the entry is still sized to four bytes.
            ctrlData.SetDataForTopicIdAndPropertyId(_topicId, (byte)ConfigurationParameterPropertyIds.StateAfterPowerFailure, ((byte)config.StateAfterPowerFailure).ToBytes(4));
            ctrlData.SetDataForTopicIdAndPropertyId(_topicId, (byte)ConfigurationParameterPropertyIds.PushButtonBehaviour, ((byte)config.PushButtonBehaviour).ToBytes(4));
            ctrlData.SetDataForTopicIdAndPropertyId(_topicId, (byte)ConfigurationParameterPropertyIds.MaxLightLevel, config.MaxLightLevel.ToBytes(4));
            ctrlData.SetDataForTopicIdAndPropertyId(_topicId, (byte)ConfigurationParameterPropertyIds.MinLightLevel, config.MinLightLevel.ToBytes(4));
            ctrlData.SetDataForTopicIdAndPropertyId(_topicId, (byte)ConfigurationParameterPropertyIds.SwitchOnMode, config.SwitchOnMode.ToBytes(4));
            ctrlData.SetDataForTopicIdAndPropertyId(_topicId, (byte)ConfigurationParameterPropertyIds.SwitchOnLevel, config.SwitchOnLevel.ToBytes(4));
            // ErrorFilter, PotiDisable, PresentationMode and, further down,
            // DayLightRegulationOffsetGroups are not taken from the configuration; they always
            // start as zero.
            ctrlData.SetDataForTopicIdAndPropertyId(_topicId, (byte)ConfigurationParameterPropertyIds.ErrorFilter, ((0).ToBytes(4)));
            ctrlData.SetDataForTopicIdAndPropertyId(_topicId, (byte)ConfigurationParameterPropertyIds.PotiDisable, ((0).ToBytes(4)));
            ctrlData.SetDataForTopicIdAndPropertyId(_topicId, (byte)ConfigurationParameterPropertyIds.PresentationMode, ((0).ToBytes(4)));
            ctrlData.SetDataForTopicIdAndPropertyId(_topicId, (byte)ConfigurationParameterPropertyIds.Tolerance, config.Tolerance.ToBytes(4));
            ctrlData.SetDataForTopicIdAndPropertyId(_topicId, (byte)ConfigurationParameterPropertyIds.TwDetectionMode, ((byte)config.TwDetectionMode).ToBytes(4));
            // The group variants reuse the same configuration values as their non-group
            // counterparts, so both ids start equal. A later write to one does not change the
            // other.
            ctrlData.SetDataForTopicIdAndPropertyId(_topicId, (byte)ConfigurationParameterPropertyIds.SwitchOnModeGroups, config.SwitchOnMode.ToBytes(4));
            ctrlData.SetDataForTopicIdAndPropertyId(_topicId, (byte)ConfigurationParameterPropertyIds.SwitchOnLevelGroups, config.SwitchOnLevel.ToBytes(4));
            ctrlData.SetDataForTopicIdAndPropertyId(_topicId, (byte)ConfigurationParameterPropertyIds.StandByLevelGroups, config.StandByLevel.ToBytes(4));
            ctrlData.SetDataForTopicIdAndPropertyId(_topicId, (byte)ConfigurationParameterPropertyIds.DayLightRegulationOffsetGroups, ((0).ToBytes(4)));
            ctrlData.SetDataForTopicIdAndPropertyId(_topicId, (byte)ConfigurationParameterPropertyIds.MaxLightLevelGroups, config.MaxLightLevel.ToBytes(4));
            ctrlData.SetDataForTopicIdAndPropertyId(_topicId, (byte)ConfigurationParameterPropertyIds.MinLightLevelGroups, config.MinLightLevel.ToBytes(4));
            // The gear DALI ids are filled from the DaliParam fields of the configuration, not
            // from fields with matching names.
            ctrlData.SetDataForTopicIdAndPropertyId(_topicId, (byte)ConfigurationParameterPropertyIds.GearDaliFailureLevel, config.DaliParamSystemFailureLevel.ToBytes(4));
            ctrlData.SetDataForTopicIdAndPropertyId(_topicId, (byte)ConfigurationParameterPropertyIds.GearDaliPowerOnLevel, config.DaliParamPowerOnLevel.ToBytes(4));
            ctrlData.SetDataForTopicIdAndPropertyId(_topicId, (byte)ConfigurationParameterPropertyIds.StandByTime, config.StandByTime.ToBytes(4));

            // Here the detection mode is cast to int rather than to byte as for TwDetectionMode
            // above. Both are then converted with ToBytes(4).
            ctrlData.SetDataForTopicIdAndPropertyId(_topicId, (byte)ConfigurationParameterPropertyIds.TwDetectionModePL1, ((int)config.TwDetectionMode).ToBytes(4));
            ctrlData.SetDataForTopicIdAndPropertyId(_topicId, (byte)ConfigurationParameterPropertyIds.WarmTemperature, config.MaxTwLevel.ToBytes(4));
            ctrlData.SetDataForTopicIdAndPropertyId(_topicId, (byte)ConfigurationParameterPropertyIds.CoolTemperature, config.MinTwLevel.ToBytes(4));
            // These last three entries are fixed literals rather than configuration values, so
            // they stay at these numbers in every demo session until something writes them.
            ctrlData.SetDataForTopicIdAndPropertyId(_topicId, (byte)ConfigurationParameterPropertyIds.TwRegulationStep, ((10000).ToBytes(4)));
            ctrlData.SetDataForTopicIdAndPropertyId(_topicId, (byte)ConfigurationParameterPropertyIds.MinimalTwTemperatureStep, ((2000).ToBytes(4)));
            ctrlData.SetDataForTopicIdAndPropertyId(_topicId, (byte)ConfigurationParameterPropertyIds.LowTwDimmingSpeed,  (((ushort)30).ToBytes(4)));
        }

        /// <summary>
        /// Answers true for the ids that ReadProperty and WriteProperty handle through this class,
        /// and false for everything else. The result depends only on the id.
        /// </summary>
        public static bool IsSimulated(byte propertyId, PropertyType propertyType)
        {
            
            bool result = false;
            // Any byte can be cast to the enum, so values with no named member simply reach the
            // default branch and give false.
            ConfigurationParameterPropertyIds id = (ConfigurationParameterPropertyIds)propertyId;

            switch (id)
            {
                // This list mirrors the ids that ReadProperty and WriteProperty handle, so adding
                // an id there without adding it here leaves it reported as not simulated.
                case ConfigurationParameterPropertyIds.Bulk1:
                case ConfigurationParameterPropertyIds.LsAutomaticSwitchOn:
                case ConfigurationParameterPropertyIds.MdAutomaticSwitchOn:
                case ConfigurationParameterPropertyIds.StandByLevelState:
                case ConfigurationParameterPropertyIds.StandByLevel:
                case ConfigurationParameterPropertyIds.StateAfterPowerFailure:
                case ConfigurationParameterPropertyIds.PushButtonBehaviour:
                case ConfigurationParameterPropertyIds.MaxLightLevel:
                case ConfigurationParameterPropertyIds.MinLightLevel:
                case ConfigurationParameterPropertyIds.SwitchOnMode:
                case ConfigurationParameterPropertyIds.SwitchOnLevel:
                case ConfigurationParameterPropertyIds.ErrorFilter:
                case ConfigurationParameterPropertyIds.PotiDisable:
                case ConfigurationParameterPropertyIds.PresentationMode:
                case ConfigurationParameterPropertyIds.Tolerance:
                case ConfigurationParameterPropertyIds.TwDetectionMode:
                case ConfigurationParameterPropertyIds.SwitchOnModeGroups:
                case ConfigurationParameterPropertyIds.SwitchOnLevelGroups:
                case ConfigurationParameterPropertyIds.StandByLevelGroups:
                case ConfigurationParameterPropertyIds.DayLightRegulationOffsetGroups:
                case ConfigurationParameterPropertyIds.MaxLightLevelGroups:
                case ConfigurationParameterPropertyIds.MinLightLevelGroups:
                case ConfigurationParameterPropertyIds.GearDaliFailureLevel:
                case ConfigurationParameterPropertyIds.GearDaliPowerOnLevel:
                case ConfigurationParameterPropertyIds.PushButtonCouplerAdvBehaviour:
                case ConfigurationParameterPropertyIds.MotionDetectorBehaviours:
                case ConfigurationParameterPropertyIds.LightSensorsBehaviour:
                case ConfigurationParameterPropertyIds.IntegratedPushButtonsBehaviour:
                case ConfigurationParameterPropertyIds.IntegratedMotionDetectorBehaviour:
                case ConfigurationParameterPropertyIds.IntegratedLightSensorBehaviour:
                case ConfigurationParameterPropertyIds.Bulk2:
                case ConfigurationParameterPropertyIds.TwDetectionModePL1:
                case ConfigurationParameterPropertyIds.WarmTemperature:
                case ConfigurationParameterPropertyIds.CoolTemperature:
                case ConfigurationParameterPropertyIds.TwRegulationStep:
                case ConfigurationParameterPropertyIds.MinimalTwTemperatureStep:
                case ConfigurationParameterPropertyIds.LowTwDimmingSpeed:
                    result = true;
                    break;

                // These identity ids and any unknown id fall through to false, the same value
                // result starts with.
                case ConfigurationParameterPropertyIds.MacAddress:
                case ConfigurationParameterPropertyIds.ParameterMode:
                case ConfigurationParameterPropertyIds.HwVersion:
                case ConfigurationParameterPropertyIds.FirmwareVersion:
                default:
                    break;
            }
            return result;
        }

        /// <summary>
        /// Fills dataValue with the reply for one property id and returns whether the id was
        /// served. For behaviour ids the incoming dataValue also carries the request: its first
        /// byte selects the device. On a false return dataValue is either untouched or, for the
        /// behaviour ids, replaced with zeros.
        /// </summary>
        public static bool ReadProperty(ConfigurationCharacteristicMock charMock, byte propertyId, ref byte[] dataValue)
        {
           
            bool result = false;
            // Unknown byte values map to no named case and end in default, returning false with
            // dataValue unchanged.
            ConfigurationParameterPropertyIds id = (ConfigurationParameterPropertyIds)propertyId;

            switch (id)
            {
                // With a Short characteristic, Bulk1 behaves like a plain id and returns its own
                // stored entry. With Medium, it returns one byte per id below 16. For any other
                // PropertyType it returns false.
                case ConfigurationParameterPropertyIds.Bulk1:
                    if (charMock.PropertyType == PropertyType.Short)
                    {
                        dataValue = charMock.GetDataForTopicIdAndPropertyId(_topicId, (byte)propertyId);
                        result = true;
                    }
                    else if (charMock.PropertyType == PropertyType.Medium)
                    {
                        // The incoming dataValue only provides the length of the reply buffer. It
                        // must be longer than the largest enum id below 16, or the index into the
                        // result is out of range.
                        dataValue = BulkReadByte(charMock, dataValue);
                        result = true;
                    }
                    break;
                // Plain ids return their stored entry as is, whatever Init or the last write put
                // there.
                case ConfigurationParameterPropertyIds.LsAutomaticSwitchOn:
                case ConfigurationParameterPropertyIds.MdAutomaticSwitchOn:
                case ConfigurationParameterPropertyIds.StandByLevelState:
                case ConfigurationParameterPropertyIds.StandByLevel:
                case ConfigurationParameterPropertyIds.StateAfterPowerFailure:
                case ConfigurationParameterPropertyIds.PushButtonBehaviour:
                case ConfigurationParameterPropertyIds.MaxLightLevel:
                case ConfigurationParameterPropertyIds.MinLightLevel:
                case ConfigurationParameterPropertyIds.SwitchOnMode:
                case ConfigurationParameterPropertyIds.SwitchOnLevel:
                case ConfigurationParameterPropertyIds.ErrorFilter:
                case ConfigurationParameterPropertyIds.PotiDisable:
                case ConfigurationParameterPropertyIds.PresentationMode:
                case ConfigurationParameterPropertyIds.Tolerance:
                case ConfigurationParameterPropertyIds.TwDetectionMode:
                case ConfigurationParameterPropertyIds.SwitchOnModeGroups:
                case ConfigurationParameterPropertyIds.SwitchOnLevelGroups:
                case ConfigurationParameterPropertyIds.StandByLevelGroups:
                case ConfigurationParameterPropertyIds.DayLightRegulationOffsetGroups:
                case ConfigurationParameterPropertyIds.MaxLightLevelGroups:
                case ConfigurationParameterPropertyIds.MinLightLevelGroups:
                case ConfigurationParameterPropertyIds.GearDaliFailureLevel:
                case ConfigurationParameterPropertyIds.GearDaliPowerOnLevel:

                    dataValue = charMock.GetDataForTopicIdAndPropertyId(_topicId, propertyId);
                    result = true;
                    break;

                // Delegated entirely to the virtual devices, which may replace dataValue and
                // decide the return value.
                case ConfigurationParameterPropertyIds.PushButtonCouplerAdvBehaviour:
                    return charMock.ControllerData.VirtualDevices.GetConfigurationPBC(ref dataValue);

                // Reply layout is byte 0 the device id, byte 1 the target groups value, byte 2 the
                // action value and byte 3 fixed to 0xFF. For example, device 5 with action 2 and
                // target groups 3 gives [5, 3, 2, 0xFF, 0 ...].
                case ConfigurationParameterPropertyIds.MotionDetectorBehaviours:
                    // The device id must be read before dataValue is replaced on the next line,
                    // since the request and reply share the same array reference.
                    byte mdId = dataValue[0];
                    // The reply keeps the request length, so the request must be at least four
                    // bytes long for the writes to index 3. Any extra bytes stay zero.
                    dataValue = new byte[dataValue.Length];

                    // Only external virtual input devices with a motion detector channel match. An
                    // unknown id leaves md_input null.
                    FieldInputDeviceChannel md_input = charMock.ControllerData.VirtualDevices.VirtualInputDevices.FirstOrDefault(x => x.DeviceId == mdId && x.ChannelType == InputChannelType.MotionDetector);
                    if (md_input != null)
                    {
                        // The settings are taken from the first configuration entry with each
                        // parameter.
                        dataValue[3] = 0xFF;
                        dataValue[2] = md_input.ConfigurationsList.FirstOrDefault(x => x.Parameter == ConfigurationParameters.Action).Value;
                        dataValue[1] = md_input.ConfigurationsList.FirstOrDefault(x => x.Parameter == ConfigurationParameters.TargetGroups).Value;
                        dataValue[0] = mdId;
                        return true;
                    }
                    // Reached when no matching device exists. The method then returns false with
                    // dataValue already replaced by zeros.
                    break;

                case ConfigurationParameterPropertyIds.LightSensorsBehaviour:
                    byte lsId = dataValue[0];
                    dataValue = new byte[dataValue.Length];

                    FieldInputDeviceChannel ls_input = charMock.ControllerData.VirtualDevices.VirtualInputDevices.FirstOrDefault(x => x.DeviceId == lsId && x.ChannelType == InputChannelType.LightSensor);
                    if (ls_input != null)
                    {
                        dataValue[3] = 0xFF;
                        dataValue[2] = ls_input.ConfigurationsList.FirstOrDefault(x => x.Parameter == ConfigurationParameters.Action).Value;
                        dataValue[1] = ls_input.ConfigurationsList.FirstOrDefault(x => x.Parameter == ConfigurationParameters.TargetGroups).Value;
                        dataValue[0] = lsId;
                        return true;
                    }
                    break;

                // Delegated to the virtual devices like the push-button coupler case, which may
                // rewrite dataValue.
                case ConfigurationParameterPropertyIds.IntegratedPushButtonsBehaviour:
                    return charMock.ControllerData.VirtualDevices.GetIntegratedPBConfiguration(ref dataValue);

                // Same reply layout and zeroing as MotionDetectorBehaviours, but the lookup runs
                // over the integrated inputs instead of the external input devices.
                case ConfigurationParameterPropertyIds.IntegratedMotionDetectorBehaviour:
                    byte imdId = dataValue[0];
                    dataValue = new byte[dataValue.Length];

                    // The lookup uses the same device id and channel type match as the external
                    // case, only against VirtualIntegratedInputs.
                    FieldInputDeviceChannel imd_input = charMock.ControllerData.VirtualDevices.VirtualIntegratedInputs.FirstOrDefault(x => x.DeviceId == imdId && x.ChannelType == InputChannelType.MotionDetector);
                    if (imd_input != null)
                    {
                        dataValue[3] = 0xFF;
                        dataValue[2] = imd_input.ConfigurationsList.FirstOrDefault(x => x.Parameter == ConfigurationParameters.Action).Value;
                        dataValue[1] = imd_input.ConfigurationsList.FirstOrDefault(x => x.Parameter == ConfigurationParameters.TargetGroups).Value;
                        dataValue[0] = imdId;
                        return true;
                    }
                    break;
                case ConfigurationParameterPropertyIds.IntegratedLightSensorBehaviour:
                    byte ilsId = dataValue[0];
                    dataValue = new byte[dataValue.Length];

                    FieldInputDeviceChannel ils_input = charMock.ControllerData.VirtualDevices.VirtualIntegratedInputs.FirstOrDefault(x => x.DeviceId == ilsId && x.ChannelType == InputChannelType.LightSensor);
                    if (ils_input != null)
                    {
                        dataValue[3] = 0xFF;
                        dataValue[2] = ils_input.ConfigurationsList.FirstOrDefault(x => x.Parameter == ConfigurationParameters.Action).Value;
                        dataValue[1] = ils_input.ConfigurationsList.FirstOrDefault(x => x.Parameter == ConfigurationParameters.TargetGroups).Value;
                        dataValue[0] = ilsId;
                        return true;
                    }
                    break;
                // Same Short/Medium split as Bulk1. Medium packs two bytes per id for the range
                // from Bulk2 up to LowTwDimmingSpeed instead of one byte per id below 16.
                case ConfigurationParameterPropertyIds.Bulk2:
                    if (charMock.PropertyType == PropertyType.Short)
                    {
                        dataValue = charMock.GetDataForTopicIdAndPropertyId(_topicId, (byte)propertyId);
                        result = true;
                    }
                    else if (charMock.PropertyType == PropertyType.Medium)
                    {
                        // Both range ends are included, and Bulk2's own stored entry lands at
                        // offset 0 of the packed reply.
                        dataValue = BulkRead2Byte(charMock, (int)ConfigurationParameterPropertyIds.Bulk2, (int)ConfigurationParameterPropertyIds.LowTwDimmingSpeed);
                        result = true;
                    }
                    break;

                // The tunable-white ids are plain stored entries, read the same way as the earlier
                // plain ids.
                case ConfigurationParameterPropertyIds.TwDetectionModePL1:
                case ConfigurationParameterPropertyIds.WarmTemperature:
                case ConfigurationParameterPropertyIds.CoolTemperature:
                case ConfigurationParameterPropertyIds.TwRegulationStep:
                case ConfigurationParameterPropertyIds.MinimalTwTemperatureStep:
                case ConfigurationParameterPropertyIds.LowTwDimmingSpeed:
                    dataValue = charMock.GetDataForTopicIdAndPropertyId(_topicId, (byte)propertyId);
                    result = true;
                    break;

                // Identity ids and PushButtonCouplerBehaviour are not served. They return false
                // and leave dataValue untouched.
                case ConfigurationParameterPropertyIds.MacAddress:
                case ConfigurationParameterPropertyIds.ParameterMode:
                case ConfigurationParameterPropertyIds.HwVersion:
                case ConfigurationParameterPropertyIds.FirmwareVersion:
                case ConfigurationParameterPropertyIds.PushButtonCouplerBehaviour:
                default:
                    break;
            }
            return result;
        }

        /// <summary>
        /// Stores or forwards dataValue for one property id and returns whether it was accepted.
        /// Behaviour ids use the same byte layout as ReadProperty's reply: byte 0 the device, byte
        /// 1 target groups, byte 2 action.
        /// </summary>
        public static bool WriteProperty(ConfigurationCharacteristicMock charMock, byte propertyId, byte[] dataValue)
        {
            bool result = false;
            ConfigurationParameterPropertyIds id = (ConfigurationParameterPropertyIds)propertyId;

            switch (id)
            {
                // Short stores the payload as Bulk1's own entry. Medium splits it into one entry
                // per id below 16. Any other PropertyType returns false without storing anything.
                case ConfigurationParameterPropertyIds.Bulk1:
                    if (charMock.PropertyType == PropertyType.Short)
                    {
                        charMock.SetDataForTopicIdAndPropertyId(_topicId, (byte)propertyId, dataValue);
                        result = true;
                    }
                    else if (charMock.PropertyType == PropertyType.Medium)
                    {
                        // The return value is assigned back to the local parameter only. What
                        // matters is the per-id entries BulkWriteByte stores.
                        dataValue = BulkWriteByte(charMock, dataValue);
                        result = true;
                    }
                    break;
                // Plain ids store the payload exactly as given, with no length check. A later
                // Medium bulk read then needs at least one byte, or two for the Bulk2 range.
                case ConfigurationParameterPropertyIds.LsAutomaticSwitchOn:
                case ConfigurationParameterPropertyIds.MdAutomaticSwitchOn:
                case ConfigurationParameterPropertyIds.StandByLevelState:
                case ConfigurationParameterPropertyIds.StandByLevel:
                case ConfigurationParameterPropertyIds.StateAfterPowerFailure:
                case ConfigurationParameterPropertyIds.PushButtonBehaviour:
                case ConfigurationParameterPropertyIds.MaxLightLevel:
                case ConfigurationParameterPropertyIds.MinLightLevel:
                case ConfigurationParameterPropertyIds.SwitchOnMode:
                case ConfigurationParameterPropertyIds.SwitchOnLevel:
                case ConfigurationParameterPropertyIds.ErrorFilter:
                case ConfigurationParameterPropertyIds.PotiDisable:
                case ConfigurationParameterPropertyIds.PresentationMode:
                case ConfigurationParameterPropertyIds.Tolerance:
                case ConfigurationParameterPropertyIds.TwDetectionMode:
                case ConfigurationParameterPropertyIds.SwitchOnModeGroups:
                case ConfigurationParameterPropertyIds.SwitchOnLevelGroups:
                case ConfigurationParameterPropertyIds.StandByLevelGroups:
                case ConfigurationParameterPropertyIds.DayLightRegulationOffsetGroups:
                case ConfigurationParameterPropertyIds.MaxLightLevelGroups:
                case ConfigurationParameterPropertyIds.MinLightLevelGroups:
                case ConfigurationParameterPropertyIds.GearDaliFailureLevel:
                case ConfigurationParameterPropertyIds.GearDaliPowerOnLevel:
                    charMock.SetDataForTopicIdAndPropertyId(_topicId, (byte)propertyId, dataValue);
                    result = true;
                    break;

                // Acceptance is decided by the virtual devices.
                case ConfigurationParameterPropertyIds.PushButtonCouplerAdvBehaviour:
                    return charMock.ControllerData.VirtualDevices.SetConfigurationPBC(dataValue);

                // The action (payload byte 2) is set first. Because of &&, a false from that call
                // skips the target groups update (payload byte 1). Payload byte 3 is not used.
                case ConfigurationParameterPropertyIds.MotionDetectorBehaviours:
                    return charMock.ControllerData.VirtualDevices.SetConfigurationPdLs(dataValue[0], InputChannelType.MotionDetector, ConfigurationParameters.Action, dataValue[2])
                        && charMock.ControllerData.VirtualDevices.SetConfigurationPdLs(dataValue[0], InputChannelType.MotionDetector, ConfigurationParameters.TargetGroups, dataValue[1]);

                case ConfigurationParameterPropertyIds.LightSensorsBehaviour:
                    return charMock.ControllerData.VirtualDevices.SetConfigurationPdLs(dataValue[0], InputChannelType.LightSensor, ConfigurationParameters.Action, dataValue[2])
                        && charMock.ControllerData.VirtualDevices.SetConfigurationPdLs(dataValue[0], InputChannelType.LightSensor, ConfigurationParameters.TargetGroups, dataValue[1]);

                // The whole payload is passed to the virtual devices, which decide acceptance.
                case ConfigurationParameterPropertyIds.IntegratedPushButtonsBehaviour:
                    return charMock.ControllerData.VirtualDevices.SetIntegratedPBConfiguration(dataValue);

                // Uses the same two SetConfigurationPdLs calls, payload bytes and order as
                // MotionDetectorBehaviours.
                case ConfigurationParameterPropertyIds.IntegratedMotionDetectorBehaviour:
                    return charMock.ControllerData.VirtualDevices.SetConfigurationPdLs(dataValue[0], InputChannelType.MotionDetector, ConfigurationParameters.Action, dataValue[2])
                        && charMock.ControllerData.VirtualDevices.SetConfigurationPdLs(dataValue[0], InputChannelType.MotionDetector, ConfigurationParameters.TargetGroups, dataValue[1]);

                // Only payload bytes 1 and 2 are used here, again action first and then target
                // groups.
                case ConfigurationParameterPropertyIds.IntegratedLightSensorBehaviour:
                    return charMock.ControllerData.VirtualDevices.SetConfigurationPdLs(0, InputChannelType.LightSensor, ConfigurationParameters.Action, dataValue[2])
                        && charMock.ControllerData.VirtualDevices.SetConfigurationPdLs(0, InputChannelType.LightSensor, ConfigurationParameters.TargetGroups, dataValue[1]);
                // Mirrors the Bulk2 read. Short stores the entry as given, Medium unpacks two
                // bytes per id, and any other PropertyType returns false.
                case ConfigurationParameterPropertyIds.Bulk2:
                    if (charMock.PropertyType == PropertyType.Short)
                    {
                        charMock.SetDataForTopicIdAndPropertyId(_topicId, (byte)propertyId, dataValue);
                        result = true;
                    }
                    else if (charMock.PropertyType == PropertyType.Medium)
                    {
                        // The result comes straight from BulkWrite2Byte, which returns true once
                        // every id in the range is stored.
                        result = BulkWrite2Byte(charMock, dataValue, (int)ConfigurationParameterPropertyIds.Bulk2, (int)ConfigurationParameterPropertyIds.LowTwDimmingSpeed);
                    }
                    break;

                case ConfigurationParameterPropertyIds.TwDetectionModePL1:
                case ConfigurationParameterPropertyIds.WarmTemperature:
                case ConfigurationParameterPropertyIds.CoolTemperature:
                case ConfigurationParameterPropertyIds.TwRegulationStep:
                case ConfigurationParameterPropertyIds.MinimalTwTemperatureStep:
                case ConfigurationParameterPropertyIds.LowTwDimmingSpeed:
                    charMock.SetDataForTopicIdAndPropertyId(_topicId, (byte)propertyId, dataValue);
                    result = true;
                    break;

                // These ids cannot be written in the simulation; they return false and store
                // nothing.
                case ConfigurationParameterPropertyIds.MacAddress:
                case ConfigurationParameterPropertyIds.ParameterMode:
                case ConfigurationParameterPropertyIds.HwVersion:
                case ConfigurationParameterPropertyIds.FirmwareVersion:
                case ConfigurationParameterPropertyIds.PushButtonCouplerBehaviour:
                default:
                    break;
            }
            return result;
        }

        #endregion Public methods


        #region Private methods

        /// <summary>
        /// Lists every declared id below 16 in ascending order. Cast&lt;byte&gt; only succeeds
        /// while the enum's underlying type is byte. Numbers with no declared member are skipped,
        /// so they get no slot in the bulk helpers.
        /// </summary>
        private static IEnumerable<byte> GetConfigurationParameterPropertyIds() => Enum.GetValues(typeof(ConfigurationParameterPropertyIds))
                                                                       .Cast<byte>()
                                                                       .Where(id => id < 16)
                                                                       .OrderBy(id => id);

        /// <summary>
        /// Same as the overload above, but for an inclusive range. For example, min 3 and max 5
        /// yields the declared ids among 3, 4 and 5.
        /// </summary>
        private static IEnumerable<byte> GetConfigurationParameterPropertyIds(int min, int max) => Enum.GetValues(typeof(ConfigurationParameterPropertyIds))
                                                                       .Cast<byte>()
                                                                       .Where(id => id >= min && id <= max)
                                                                       .OrderBy(id => id);
        /// <summary>
        /// Builds the one-byte-per-id bulk reply: position id holds the first byte of that id's
        /// stored entry. For example, id 4 with stored [7, 0, 0, 0] puts 7 at index 4.
        /// </summary>
        private static byte[] BulkReadByte(ConfigurationCharacteristicMock charMock, byte[] data)
        {
            // Positions with no declared id, and any bytes beyond 15, stay zero.
            byte[] result = new byte[data.Length];
            // Every declared id below 16 must have a stored entry with at least one byte, or First
            // throws. Init seeds them, so the bulk read is only reliable after Init.
            foreach (byte id in GetConfigurationParameterPropertyIds())
                result[id] = charMock.GetDataForTopicIdAndPropertyId(_topicId, id).First();

            return result;
        }

        /// <summary>
        /// Builds the two-bytes-per-id bulk reply from each id's first two stored bytes. An id's
        /// slot depends on its distance from min. For example, with min 40, id 43 lands at bytes 6
        /// and 7.
        /// </summary>
        private static byte[] BulkRead2Byte(ConfigurationCharacteristicMock charMock, int min, int max)
        {
            int size = 2; // 2 Bytes per ID
            // The fixed 16-byte buffer holds eight slots, so only ids up to min + 7 fit. A wider
            // range would index past the end.
            byte[] result = new byte[16];
            foreach (byte id in GetConfigurationParameterPropertyIds(min, max))
            {
                // Slot offsets are relative to min, so min itself always takes bytes 0 and 1.
                int offset = (id - min) * size;
                byte[] data = charMock.GetDataForTopicIdAndPropertyId(_topicId, id);
                result[offset] = data[0];
                result[offset + 1] = data[1];
            }

            return result;
        }

        /// <summary>
        /// Inverse of BulkReadByte: byte id of the payload becomes the entry for id, padded with
        /// three zero bytes to the four-byte width. The payload must be longer than the largest
        /// declared id below 16.
        /// </summary>
        private static byte[] BulkWriteByte(ConfigurationCharacteristicMock charMock, byte[] data)
        {
            // For example, a payload with 9 at index 2 stores [9, 0, 0, 0] for id 2. Any payload
            // positions without a declared id are ignored.
            foreach (var id in GetConfigurationParameterPropertyIds())
                charMock.SetDataForTopicIdAndPropertyId(_topicId, id, data.SubArray(id, 1).Concat(new byte[3]).ToArray());

            return data;
        }

        /// <summary>
        /// Inverse of BulkRead2Byte: each id's two bytes at offset (id - min) * 2 are stored padded
        /// with two zero bytes. For example, id min + 2 takes payload bytes 4 and 5 and stores [b4,
        /// b5, 0, 0].
        /// </summary>
        private static bool BulkWrite2Byte(ConfigurationCharacteristicMock charMock, byte[] data, int min, int max)
        {
            int size = 2; // 2 Bytes per ID
            int paddingSize = 4;
            foreach (var id in GetConfigurationParameterPropertyIds(min, max))
            {
                int offset = (id - min) * size;
                // The payload must reach at least offset + 2 for the highest declared id in the
                // range. The padding keeps each entry at paddingSize bytes, matching Init's
                // four-byte entries.
                byte[] newData = data.SubArray(offset, size).Concat(new byte[paddingSize - size]).ToArray();
                charMock.SetDataForTopicIdAndPropertyId(_topicId, id, newData);
            }
            // Returns true unconditionally; nothing in the loop reports a failure other than by
            // throwing.
            return true;
        }
        #endregion Private methods
    }
}
