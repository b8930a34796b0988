/*
 * Builds outgoing light-level and light-state payloads and decodes the addressing bytes of
 * incoming level frames. Both builders set the command-specific fields and then run one shared
 * addressing step. In that step GetCmdType picks Broadcast or Groupcast from the grouping flag and
 * the group manager's selected group, and GetCmdAddress turns that choice into an address byte.
 * SanitizeAddressBytes goes the other way and reads the command type and group from positions 5
 * and 6 of received bytes.
 */
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.Models;
using Syrovio.Bt.Core.Models.Enums;
using Syrovio.Bt.Core.Utils;
using System;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling
{
    public static class CharacteristicPayloadBuilder
    {
        /// <summary>
        /// ChangeTw is always false here, so LevelCharacteristicHandler.Setter writes 0 into its
        /// second byte whatever twLevel holds.
        /// </summary>
        public static LevelsData BuildLightLevelPayload(byte lightLevel, ushort twLevel, bool isOn, bool isGroupingEnabled, GroupManager groupManager)
        {
            var payload = new LevelsData
            {
                LightLevel = lightLevel,
                TwLevel = twLevel,
                ChangeTw = false,
                IsOn = isOn,
            };

            // Addressing is filled in after construction so that both payload kinds follow the
            // same rules. With grouping off the result is Broadcast with address 0.
            PopulatePayloadAddressingData(payload, isGroupingEnabled, groupManager);

            return payload;
        }

        /// <summary>
        /// The caller sets only LightState; CmdType and Address come from the shared addressing
        /// step, and LightVersion keeps its default because LightStateCharacteristicHandler.Setter
        /// writes its own version byte.
        /// </summary>
        public static LightCommandExtended BuildLightStatePayload(LightState cmd, bool isGroupingEnabled, GroupManager groupManager)
        {
            var payload = new LightCommandExtended
            {
                LightState = cmd,
            };

            PopulatePayloadAddressingData(payload, isGroupingEnabled, groupManager);

            return payload;
        }

        /// <summary>
        /// Function to sanitize address bytes for light level commands to Byte Array
        /// </summary>
        /// <param name="bytes">Raw characteristic bytes</param>
        public static void SanitizeAddressBytes(byte[] bytes, out FieldDeviceCmdType _cmdType, out byte _address) 
        {
            // The outputs are preset so that a caller gets Invalid and 0 if the array is too short
            // and indexing throws before either is assigned.
            _cmdType = FieldDeviceCmdType.Invalid;
            _address = (byte)0x00;

            try
            {
                // Any byte at or above the Invalid value becomes Invalid instead of being cast to
                // an undefined enum member.
                if (bytes[5] >=(byte)FieldDeviceCmdType.Invalid)
                    _cmdType = FieldDeviceCmdType.Invalid;
                else
                    _cmdType = (FieldDeviceCmdType)bytes[5];

                switch (_cmdType)
                {
                    // Unicast and Invalid report address 0, and so does every other type that
                    // falls to the default case, Broadcast included.
                    case FieldDeviceCmdType.Invalid:
                    case FieldDeviceCmdType.Unicast:
                        _address = (byte)0x00;
                        break;

                    // Only groupcast frames carry a group in byte 6, which is passed through
                    // GroupUtils.ToGroupIdType and then narrowed to a byte. If byte 6 is missing,
                    // the catch leaves _cmdType as Groupcast and _address as 0.
                    case FieldDeviceCmdType.Groupcast:
                        _address = (byte)GroupUtils.ToGroupIdType(bytes[6]);
                        break;

                    default:
                        _address = (byte)0x00;
                        break;
                }
            }
            catch (Exception ex)
            {
                // Exceptions such as an index past the end of a short array are logged and
                // swallowed, and the outputs keep whatever was assigned before the failure.
                Logger.Current.Exception("SanitizeAddressBytes", ex);
            }
        }

        /// <summary>
        /// Only Groupcast produces a nonzero address, taken from the manager's selected group;
        /// Broadcast and every other type give 0.
        /// </summary>
        private static byte GetCmdAddress(FieldDeviceCmdType cmdType, GroupManager groupManager)
        {
            byte address = 0x00;

            switch(cmdType)
            {
                case FieldDeviceCmdType.Groupcast:
                    address = (byte)groupManager.SelectedGroupId;
                    break;

                case FieldDeviceCmdType.Broadcast:
                    address = 0;
                   break;
            }

            return address;
        }

        /// <summary>
        /// Example: grouping on and SelectedGroupId equal to GroupIdAll gives Broadcast, and
        /// grouping on with any other group gives Groupcast. Grouping off gives Broadcast without
        /// reading groupManager, and GetCmdAddress does not read it for Broadcast either, so it may
        /// be null in that case.
        /// </summary>
        private static FieldDeviceCmdType GetCmdType(bool isGroupingEnabled, GroupManager groupManager)
        {
            if (!isGroupingEnabled)
                return FieldDeviceCmdType.Broadcast;

            return groupManager.SelectedGroupId == GroupIdType.GroupIdAll ? FieldDeviceCmdType.Broadcast : FieldDeviceCmdType.Groupcast;
        }

        private static void PopulatePayloadAddressingData(object payload, bool isGroupingEnabled, GroupManager groupManager)
        {
            var cmdType = GetCmdType(isGroupingEnabled, groupManager);
            var address = GetCmdAddress(cmdType, groupManager);

            // A payload of any other type is left unchanged and raises no error.
            if (payload is LevelsData levelsData)
            {
                levelsData.CmdType = cmdType;
                levelsData.Address = address;
            }
            else if (payload is LightCommandExtended lightCmdExtended)
            {
                lightCmdExtended.CmdType = cmdType;
                lightCmdExtended.Address = address;
            }
        }
    }
}
