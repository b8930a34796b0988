/*
 * Extension helpers that edit and inspect input-device behaviour byte arrays. For motion detectors
 * and light sensors, byte 1 holds the target-group mask and byte 2 the action flags. Callers chain
 * the helpers and pass each result on, because InitToDeviceId returns a fresh array and the
 * type-dispatching helpers return null for unsupported channel types. The byte predicates read
 * target groups from the low nibble, and the print helpers format a configuration into a local
 * text string.
 */
using System;
using Syrovio.Bt.Core.Models.Enums;
using Syrovio.Bt.Core.Models.InputDevice;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.Utils.MultiPushButton;

namespace Syrovio.Bt.Core.ControllerCommunication.BleParameters.Devices
{
    public static class InpDevConfigurationParamers
    {
        /// <summary>
        /// GroupAll is stored as 255, which also passes IsTargetGroupAllEnabled because its low
        /// nibble is 0x0F. Any other flag combination is cast to its byte value unchanged.
        /// </summary>
        private static byte TargetGroupToSensorBehavioursByte(TargetGroupsFlags targetGroupsFlags)
        {
            return (targetGroupsFlags == TargetGroupsFlags.GroupAll)
                ? (byte)255
                : (byte)targetGroupsFlags;
        }

        //--------------------------------------------------------------------------------------
        // Common methods
        //--------------------------------------------------------------------------------------

        public static byte[] InitToDeviceId(this byte[] data, int dataIndex, int devId)
        {
            // The caller's array is left untouched: a new array of the same length is allocated
            // and returned, so the result must be assigned. A null array throws on Length.
            var actArrLength = data.Length;
            data = new byte[actArrLength];
            for (int i = 0; i < actArrLength; i++)
            {
                data[i] = 0;
            }

            // A negative devId leaves the whole array zero, and a dataIndex outside the array
            // throws.
            if (devId >= 0)
            {
                data[dataIndex] = (byte)devId;
            }
            return data;
        }

        /// <summary>
        /// Motion detectors and light sensors are handled alike. Enabling writes target 255 to byte
        /// 1 and action 3 to byte 2; disabling writes 0 to both. Any other channel type yields
        /// null, and the array needs at least three bytes.
        /// </summary>
        public static byte[] EnableDevice(this byte[] data, InputChannelType functionalType, bool enabled)
        {
            var targetGroup = enabled ? TargetGroupToSensorBehavioursByte(TargetGroupsFlags.GroupAll) : (byte)0;
            var actionFlags = enabled ? (byte)3 : (byte)0;

            switch (functionalType)
            {
                case InputChannelType.MotionDetector:
                    data[1] = targetGroup;
                    data[2] = actionFlags;
                    break;
                case InputChannelType.LightSensor:
                    data[1] = targetGroup;
                    data[2] = actionFlags;
                    break;
                default:
                    data = null;
                    break;
            }
            return data;
        }

        public static byte[] SetAction(this byte[] data, InputChannelType functionaType, Enum action)
        {
            // The boxed action is cast to LsPdActionsFlags and then to a byte, so only the low
            // eight bits of its value reach byte 2.
            var actionByte = (byte)((LsPdActionsFlags)action);

            switch (functionaType)
            {
                case InputChannelType.MotionDetector:
                    data[2] = actionByte;
                    break;
                case InputChannelType.LightSensor:
                    data[2] = actionByte;
                    break;
                default:
                    data = null;
                    break;
            }

            return data;
        }

        /// <summary>
        /// Keeps the motion-detector action in step with its target. With no target group (byte 1
        /// is 0) the action is cleared to None; with a target but a zero currentAction it defaults
        /// to OnOff. The decision uses the currentAction argument, not byte 2, and other channel
        /// types pass through unchanged.
        /// </summary>
        public static byte[] InferAction(this byte[] data, InputChannelType functionaType, LsPdActionsFlags currentAction)
        {
            if (functionaType == InputChannelType.MotionDetector)
            {
                if (data[1] == 0)
                {
                    data = data.SetAction(functionaType, LsPdActionsFlags.None);
                }
                else if ((byte)currentAction == 0)
                {
                    data = data.SetAction(functionaType, LsPdActionsFlags.OnOff);
                }
            }

            return data;
        }

        public static byte[] ToggleTarget(this byte[] data, InputChannelType functionalType, TargetGroupsFlags targetGroup)
        {
            if (functionalType == InputChannelType.MotionDetector)
            {
                // Only the low nibble of byte 1 is toggled, so a stored 255 is first reduced to
                // 0x0F. Example: byte 1 = 0x07 toggled with a flag of value 0x08 gives 0x0F, which
                // the next check turns into 255.
                var targetValue = (byte)(data[1] & 0x0F);
                targetValue ^= (byte)targetGroup;

                if ((targetValue & 0x0F) == 0x0F)
                {
                    targetValue = TargetGroupToSensorBehavioursByte(TargetGroupsFlags.GroupAll);
                }

                // Toggling GroupAll is all-or-nothing: if the XOR cleared the low nibble the
                // target becomes 0, otherwise it is set to 255.
                if (targetGroup == TargetGroupsFlags.GroupAll)
                {
                    if ((targetValue & 0x0F) == 0x00)
                    {
                        targetValue = 0x00;
                    }
                    else
                    {
                        targetValue = TargetGroupToSensorBehavioursByte(TargetGroupsFlags.GroupAll);
                    }
                }

                data[1] = targetValue;
            }

            return data;
        }
        /// <summary>
        /// The target is toggled first so that InferAction sees the new byte 1; for example,
        /// clearing the last group also resets the action to None.
        /// </summary>
        public static byte[] ToggleTargetAndSetAction(this byte[] data, InputChannelType functionalType, TargetGroupsFlags targetGroup, LsPdActionsFlags currentAction)
        {
            data = data.ToggleTarget(functionalType, targetGroup);
            data = data.InferAction(functionalType, currentAction);

            return data;
        }

        public static bool IsTargetEnabled(this byte data)
        {
            return data != 0;
        }

        public static bool IsTargetDisabled(this byte data)
        {
            return data == 0;
        }

        /// <summary>
        /// Accepts only groups 1 to 4, and group n tests bit n, so group 1 uses mask 0x02 and group
        /// 4 uses 0x10. Any other GroupNr returns false.
        /// </summary>
        public static bool IsTargetGroupEnabled(this ushort data, byte GroupNr)
        {
            return (GroupNr > 0 && GroupNr <= 4)
                ? (data & (1 << GroupNr)) > 0
                : false;
        }
        /// <summary>
        /// In the byte predicates, groups 1 to 4 map to bits 0x01, 0x02, 0x04 and 0x08 and higher
        /// bits are ignored, so 255 reads as every group enabled.
        /// </summary>
        public static bool IsTargetGroup01Enabled(this byte data)
        {
            return (data & 0x01) > 0;
        }
        public static bool IsTargetGroup02Enabled(this byte data)
        {
            return (data & 0x02) > 0;
        }
        public static bool IsTargetGroup03Enabled(this byte data)
        {
            return (data & 0x04) > 0;
        }
        public static bool IsTargetGroup04Enabled(this byte data)
        {
            return (data & 0x08) > 0;
        }
        public static bool IsTargetGroupAllEnabled(this byte data)
        {
            return (data & 0x0F) == 0x0F;
        }

        /// <summary>
        /// Covers the two low action bits, the same value 3 that EnableDevice writes when enabling.
        /// It is a mutable static field, not a constant.
        /// </summary>
        public static byte ActionFlagbitMask = 0x03;

        public static void DebugWriteConfiguration(this byte[] data, InputChannelType functionalType, string action, bool isAdvanced = false)
        {
        }

        /// <summary>
        /// Formats both bytes as 8-digit binary plus two-digit hex, so a target of 255 appears as
        /// 0b11111111 ( 0xff ); any non-zero target is reported as enabled.
        /// </summary>
        private static void PrintInputDeviceLsPdState(string device, byte deviceId, string action, byte targetValue, byte actionValue)
        {
            var inpDevPrint = "\n\n";
            inpDevPrint += $"| Input Device {device} Id: {deviceId} - Action {action}\n";
            inpDevPrint += "|-------------------------------------------------------------------------------";
            inpDevPrint += $"\n| - Sensor is {(targetValue.IsTargetEnabled() ? "Enabled" : "Disabled")};";
            inpDevPrint += $"\n| - Target Group 0b{Convert.ToString(targetValue, 2).PadLeft(8, '0')} ( 0x{targetValue:x2} );";
            inpDevPrint += $"\n| - Action       0b{Convert.ToString(actionValue, 2).PadLeft(8, '0')} ( 0x{actionValue:x2} );";

            inpDevPrint += "\n|-------------------------------------------------------------------------------\n";
        }

        public static void PrintInputDevicePbState(this MultiPbConfiguration pbConfiguration, string action)
        {
            // Id 0 is labelled as the integrated push buttons and any other Id as a coupler. The
            // function-set line depends on the runtime configuration type, and an object of
            // neither type gets none.
            var sInputDeviceDescription = pbConfiguration.Id == 0 ? "PBs INTEGRATED" : "PBs Coupler";
            
            var inpDevPrint = $"\n\n| Input Device {sInputDeviceDescription} Id: {pbConfiguration.Id} - Action {action}";
            inpDevPrint += "\n|-------------------------------------------------------------------------------";
            inpDevPrint += "\n| ByteArray []";

            if (pbConfiguration is InpDevPbcConfiguration)
            {
                inpDevPrint += "\n| Function Set: " + Utils.Utils.ConvertPbcFunctionSetToString((PbcFunctionSets)pbConfiguration.FunctionSet);
            }
            else if (pbConfiguration is InpDevIpbConfiguration)
            {
                inpDevPrint += "\n| Function Set: " + Utils.Utils.ConvertIpbFunctionSetToString((IpbFunctionSets)pbConfiguration.FunctionSet);
            }

            inpDevPrint += $"\n| - Ch A [{pbConfiguration.ChannelA.Position,2}]  =>  Target: 0b{Convert.ToString((int)pbConfiguration.ChannelA.TargetGroupBitMask, 2).PadLeft(16, '0')}";
            inpDevPrint += "\n|        " + PbcUtils.PbcChannelToDescription(pbConfiguration.ChannelA, true, false);

            inpDevPrint += $"\n| - Ch B [{pbConfiguration.ChannelB.Position,2}]  =>  Target: 0b{Convert.ToString((int)pbConfiguration.ChannelB.TargetGroupBitMask, 2).PadLeft(16, '0')}";
            inpDevPrint += "\n|        " + PbcUtils.PbcChannelToDescription(pbConfiguration.ChannelB, true, false);

            inpDevPrint += $"\n| - Ch C [{pbConfiguration.ChannelC.Position,2}]  =>  Target: 0b{Convert.ToString((int)pbConfiguration.ChannelC.TargetGroupBitMask, 2).PadLeft(16, '0')}";
            inpDevPrint += "\n|        " + PbcUtils.PbcChannelToDescription(pbConfiguration.ChannelC, true, false);

            inpDevPrint += $"\n| - Ch D [{pbConfiguration.ChannelD.Position,2}]  =>  Target: 0b{Convert.ToString((int)pbConfiguration.ChannelD.TargetGroupBitMask, 2).PadLeft(16, '0')}";
            inpDevPrint += "\n|        " + PbcUtils.PbcChannelToDescription(pbConfiguration.ChannelD, true, false);

            inpDevPrint += "\n|-------------------------------------------------------------------------------\n";
        }		
	}
}
