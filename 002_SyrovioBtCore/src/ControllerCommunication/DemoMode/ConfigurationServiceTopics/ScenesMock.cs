/*
 * Simulates the scenes topic in demo mode. Scene names, data pages and metadata are kept as raw
 * byte arrays on the characteristic mock and read back unchanged. Per-scene groupcast data lives
 * in a separate map on the controller mock, keyed by scene id. Writing groupcast data or deleting
 * a scene updates an availability bitmap held in the first four bytes of the metadata array.
 * Recalling a scene turns its stored groupcast data into light level events published through the
 * Prism event aggregator: one broadcast when grouping is disabled, or one event per group
 * otherwise.
 */
using System;
using System.Linq;
using Syrovio.Bt.Core.ControllerCommunication.DemoMode.Characteristics;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters;
using Syrovio.Bt.Core.Events;
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Prism.Events;
using Syrovio.Bt.Core.Models.Enums;
using Syrovio.Bt.Core.Utils;

namespace Syrovio.Bt.Core.ControllerCommunication.DemoMode.ConfigurationServiceTopics
{
    public static class ScenesMock
    {
        private static TopicIds _topicId = TopicIds.Scenes;
        /// <summary>
        /// Resolved once when the class is first used, so the service must be registered by then.
        /// Every recall publishes through this instance.
        /// </summary>
        private static IEventAggregator _eventAggregator = ServiceUtils.GetService<IEventAggregator>();

        public static bool IsSimulated(byte propertyId, PropertyType propertyType)
        {
            // Accepts any id from 0 to 33 by value rather than by listing cases, and ignores
            // propertyType.
            return propertyId <= 33;
        }

        public static bool ReadProperty(ConfigurationCharacteristicMock charMock, byte propertyId, ref byte[] dataValue)
        {
            switch (propertyId)
            {
                case (byte)ScenesPropertyIds.SceneName01:
                case (byte)ScenesPropertyIds.SceneName02:
                case (byte)ScenesPropertyIds.SceneName03:
                case (byte)ScenesPropertyIds.SceneName04:
                case (byte)ScenesPropertyIds.SceneName05:
                case (byte)ScenesPropertyIds.SceneName06:
                case (byte)ScenesPropertyIds.SceneName07:
                case (byte)ScenesPropertyIds.SceneName08:
                case (byte)ScenesPropertyIds.SceneName09:
                case (byte)ScenesPropertyIds.SceneName10:
                case (byte)ScenesPropertyIds.SceneName11:
                case (byte)ScenesPropertyIds.SceneName12:
                case (byte)ScenesPropertyIds.SceneName13:
                case (byte)ScenesPropertyIds.SceneName14:
                case (byte)ScenesPropertyIds.SceneName15:
                case (byte)ScenesPropertyIds.SceneName16:
                case (byte)ScenesPropertyIds.SceneName17:
                case (byte)ScenesPropertyIds.SceneName18:
                case (byte)ScenesPropertyIds.SceneName19:
                case (byte)ScenesPropertyIds.SceneName20:
                case (byte)ScenesPropertyIds.SceneName21:
                case (byte)ScenesPropertyIds.SceneName22:
                case (byte)ScenesPropertyIds.SceneName23:
                case (byte)ScenesPropertyIds.SceneName24:
                case (byte)ScenesPropertyIds.ScenesDataPage1:
                case (byte)ScenesPropertyIds.ScenesDataPage2:
                case (byte)ScenesPropertyIds.ScenesDataPage3:
                case (byte)ScenesPropertyIds.ScenesDataPage4:
                case (byte)ScenesPropertyIds.ScenesDataPage5:
                case (byte)ScenesPropertyIds.ScenesDataPage6:
                case (byte)ScenesPropertyIds.ScenesMetadata:
                case (byte)ScenesPropertyIds.DeleteScene:
                case (byte)ScenesPropertyIds.RecallScene:
                    // Returned as stored. For DeleteScene and RecallScene, that is whatever was
                    // last stored under those ids, because writes to them here do not store the
                    // payload.
                    dataValue = charMock.GetDataForTopicIdAndPropertyId(_topicId, propertyId);
                    break;

                case (byte)ScenesPropertyIds.GroupcastSceneData:
                    {
                        // On a groupcast read, the incoming buffer carries the requested scene id
                        // in byte 0. If that scene has data, the buffer is replaced by the stored
                        // array; if not, the buffer comes back unchanged and the method still
                        // returns true.
                        var sceneId = dataValue[0];
                        GetSceneData(charMock, sceneId, ref dataValue);
                        break;
                    }

                default:
                    return false;
            }

            return true;
        }

        public static bool WriteProperty(ConfigurationCharacteristicMock charMock, byte propertyId, byte[] dataValue)
        {
            switch (propertyId)
            {
                case (byte)ScenesPropertyIds.SceneName01:
                case (byte)ScenesPropertyIds.SceneName02:
                case (byte)ScenesPropertyIds.SceneName03:
                case (byte)ScenesPropertyIds.SceneName04:
                case (byte)ScenesPropertyIds.SceneName05:
                case (byte)ScenesPropertyIds.SceneName06:
                case (byte)ScenesPropertyIds.SceneName07:
                case (byte)ScenesPropertyIds.SceneName08:
                case (byte)ScenesPropertyIds.SceneName09:
                case (byte)ScenesPropertyIds.SceneName10:
                case (byte)ScenesPropertyIds.SceneName11:
                case (byte)ScenesPropertyIds.SceneName12:
                case (byte)ScenesPropertyIds.SceneName13:
                case (byte)ScenesPropertyIds.SceneName14:
                case (byte)ScenesPropertyIds.SceneName15:
                case (byte)ScenesPropertyIds.SceneName16:
                case (byte)ScenesPropertyIds.SceneName17:
                case (byte)ScenesPropertyIds.SceneName18:
                case (byte)ScenesPropertyIds.SceneName19:
                case (byte)ScenesPropertyIds.SceneName20:
                case (byte)ScenesPropertyIds.SceneName21:
                case (byte)ScenesPropertyIds.SceneName22:
                case (byte)ScenesPropertyIds.SceneName23:
                case (byte)ScenesPropertyIds.SceneName24:
                case (byte)ScenesPropertyIds.ScenesDataPage1:
                case (byte)ScenesPropertyIds.ScenesDataPage2:
                case (byte)ScenesPropertyIds.ScenesDataPage3:
                case (byte)ScenesPropertyIds.ScenesDataPage4:
                case (byte)ScenesPropertyIds.ScenesDataPage5:
                case (byte)ScenesPropertyIds.ScenesDataPage6:
                case (byte)ScenesPropertyIds.ScenesMetadata:
                    // Stored as given under the property id, replacing the previous value for that
                    // id.
                    charMock.SetDataForTopicIdAndPropertyId(_topicId, propertyId, dataValue);
                    break;

                case (byte)ScenesPropertyIds.DeleteScene:
                    // Only clears the scene's bit in the availability bitmap; byte 0 of the
                    // payload is the scene id.
                    SceneAvailableMapAddOrRemoveScene(charMock, _topicId, dataValue[0], false);
                    break;

                case (byte)ScenesPropertyIds.RecallScene:
                    // Starts empty, so nothing is published when the scene id in byte 0 has no
                    // stored groupcast data; the write still reports success.
                    var data = new byte[0];
                    if (GetSceneData(charMock, dataValue[0], ref data))
                    {
                        // With grouping disabled, one broadcast covers everything. It uses only
                        // the first level slot: light level at byte 2 and TW level from bytes 3
                        // and 4.
                        if (charMock.ControllerData.GroupingState == Controller.GroupingState.Disabled)
                        {
                            var levelsData = new LevelsData
                            {
                                Address = 0,
                                CmdType = FieldDeviceCmdType.Broadcast,
                                ChangeTw = true,
                                IsOn = true,
                                LightLevel = data[2],
                                TwLevel = Utils.Utils.ToUInt16(data.SubArray(3, 2))
                            };

                            _eventAggregator.GetEvent<ControllerLevelsChangedEvent>().Publish(levelsData);
                        }
                        else
                        {
                            // With grouping enabled, groups 1 to 4 each take a three-byte slot
                            // starting at byte 2, light level first and then two TW bytes. For
                            // group 4 (i = 3), the light level is at byte 11 and TW at bytes 12
                            // and 13, so the stored data needs at least 14 bytes.
                            for (byte i = 0; i < 4; ++i)
                            {
                                var levelsData = new LevelsData
                                {
                                    Address = (byte)(i + 1),
                                    CmdType = FieldDeviceCmdType.Groupcast,
                                    ChangeTw = true,
                                    IsOn = true,
                                    LightLevel = data[2 + 3 * i],
                                    TwLevel = Utils.Utils.ToUInt16(data.SubArray(3 + 3 * i, 2))
                                };

                                _eventAggregator.GetEvent<ControllerLevelsChangedEvent>().Publish(levelsData);
                            }
                        }
                    }

                    break;

                case (byte)ScenesPropertyIds.GroupcastSceneData:
                    var sceneId = dataValue[0];
                    // Marks the scene as available before storing. The whole payload is stored,
                    // scene id byte included, so the offsets used by recall count from that byte.
                    SceneAvailableMapAddOrRemoveScene(charMock, _topicId, sceneId, true);
                    charMock.ControllerData.ScenesDataMock.ScenesGroupcastData[sceneId] = dataValue;
                    break;

                default:
                    return false;
            }

            return true;
        }

        private static void SceneAvailableMapAddOrRemoveScene(ConfigurationCharacteristicMock charMock, TopicIds topicId, byte sceneId, bool isSceneAdded)
        {
            // Bytes 0 to 3 of the metadata array hold the availability bitmap, one bit per scene
            // id. Adding scene 5 to a bitmap of 0x00000001 gives 0x00000021.
            var sceneMap = charMock.GetDataForTopicIdAndPropertyId(topicId, (byte)ScenesPropertyIds.ScenesMetadata);
            var sceneMapShort = Utils.Utils.ToUInt32(sceneMap.SubArray(0, 4));
            sceneMapShort = isSceneAdded ? sceneMapShort.SetBit(sceneId) : sceneMapShort.ResetBit(sceneId);

            // The rebuilt array is always six bytes: the bitmap plus original bytes 4 and 5. Any
            // metadata beyond byte 5 is dropped, and the stored array needs at least six bytes for
            // the SubArray calls.
            sceneMap = BitConverter.GetBytes(sceneMapShort)
                .Concat(sceneMap.SubArray(4, 2))
                .ToArray();
            charMock.SetDataForTopicIdAndPropertyId(topicId, (byte)ScenesPropertyIds.ScenesMetadata, sceneMap);
        }

        private static bool GetSceneData(ConfigurationCharacteristicMock charMock, byte sceneId, ref byte[] data)
        {
            // Returns false and leaves data untouched when the scene has no entry.
            if (charMock.ControllerData.ScenesDataMock.ScenesGroupcastData.ContainsKey(sceneId))
            {
                data = charMock.ControllerData.ScenesDataMock.ScenesGroupcastData[sceneId];
                return true;
            }

            return false;
        }
    }
}
