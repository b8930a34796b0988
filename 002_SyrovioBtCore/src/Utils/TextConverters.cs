/*
 * Maps group and device enum values to display strings taken from AppResources, so the UI shows
 * localized labels rather than enum names. Each method is a single switch with no shared state,
 * and each ends in a default branch, so values outside the listed cases still get a fallback label
 * instead of an exception. Input channel types and input device types share several resource
 * strings.
 */
using System.Text;
using Syrovio.Bt.Core.Models.Enums;
using Syrovio.Bt.Core.Resources;

namespace Syrovio.Bt.Core.Utils
{
    public static class TextConverters
    {
        /// <summary>
        /// GroupIdの列挙名を表示用文字列に変換する
        /// </summary>
        public static string GroupIdToDefaultName(GroupIdType gpIdType)
        {
            // Groups 1 to 4 concatenate the Grouping_Group text with the digit directly, adding no
            // separator; for GroupId3 the result is the Grouping_Group text followed by "3".
            switch (gpIdType)
            {
                case GroupIdType.GroupId1: return AppResources.Grouping_Group + "1";
                case GroupIdType.GroupId2: return AppResources.Grouping_Group + "2";
                case GroupIdType.GroupId3: return AppResources.Grouping_Group + "3";
                case GroupIdType.GroupId4: return AppResources.Grouping_Group + "4";
                // All groups uses its own resource rather than a numbered form.
                case GroupIdType.GroupIdAll: return AppResources.Grouping_AllGroups;
                // NoGroup, Invalid and any undefined enum value fall through to the same dash,
                // which is not localized.
                case GroupIdType.NoGroup: 
                case GroupIdType.Invalid:
                default: return "-";
            }
        }

        /// <summary>
        /// ActuatorType列挙型の表示名を返す
        /// </summary>
        /// <param name="actuatorType">ActuatorType列挙型</param>
        /// <returns>表示名</returns>
        public static string ActuatorTypeToDisplayedName(ActuatorType actuatorType)
        {
            // Every listed actuator type has its own resource; Unknown and any value not listed,
            // including numbers cast into the enum, return ActuatorDeviceType_Unknown.
            switch (actuatorType)
            {
                // Display names come straight from the matching resource property, so an enum
                // member added without a case here is shown as unknown.
                case ActuatorType.FluorescentLamps: return AppResources.ActuatorDeviceType_FluorescentLamps;
                case ActuatorType.SelfContainedEmergencyLighting: return AppResources.ActuatorDeviceType_SelfContainedEmergencyLighting;
                case ActuatorType.DischargeLamps: return AppResources.ActuatorDeviceType_DischargeLamps;
                case ActuatorType.LowVoltageHalogenLamps: return AppResources.ActuatorDeviceType_LowVoltageHalogenLamps;
                case ActuatorType.SupplyVoltageControllerForIncandescentLamps: return AppResources.ActuatorDeviceType_SupplyVoltageControllerForIncandescentLamps;
                case ActuatorType.ConversionFromDigitalToDCVoltage: return AppResources.ActuatorDeviceType_ConversionFromDigitalToDCVoltage;
                case ActuatorType.LedModules: return AppResources.ActuatorDeviceType_LedModules;
                case ActuatorType.SwitchingFunction: return AppResources.ActuatorDeviceType_SwitchingFunction;
                case ActuatorType.ColourControl: return AppResources.ActuatorDeviceType_ColourControl;
                case ActuatorType.Sequencer: return AppResources.ActuatorDeviceType_Sequencer;
                case ActuatorType.OpticalControl: return AppResources.ActuatorDeviceType_OpticalControl;
                case ActuatorType.MultiDeviceTypeControlGear: return AppResources.ActuatorDeviceType_MultiDeviceTypeControlGear;
                case ActuatorType.Unknown:
                default:
                    return AppResources.ActuatorDeviceType_Unknown;
            }
        }

        /// <summary>
        /// 入力チャンネルタイプを表示用名称にコンバートします
        /// </summary>
        /// <param name="InpDevType">変換対象入力チャンネルタイプ</param>
        /// <returns>入力デバイスの表示名</returns>
        public static string InputDeviceTypeToDisplayedName(InputChannelType InpDevType)
        {
            switch (InpDevType)
            {
                // ButtonSwitchInput reuses the PushButton resource, so it displays the same text
                // as InputDeviceType.PushButton in VirtualInputDeviceTypeDisplayedName.
                case InputChannelType.ButtonSwitchInput: return AppResources.InputDeveviceType_PushButton;
                case InputChannelType.MotionDetector: return AppResources.InputDeveviceType_MotionDetector;
                case InputChannelType.LightSensor: return AppResources.InputDeveviceType_LightSensor;
                case InputChannelType.ManualAnalogInput: return AppResources.InputDeveviceType_ManualAnalogInput;
                case InputChannelType.Encoder: return AppResources.InputDeveviceType_Encoder;
                case InputChannelType.Buzzer: return AppResources.InputDeveviceType_Buzzer;
                // Unknown and unlisted channel types fall back to InputDeveviceType_Unknown, the
                // same text the device type converter uses.
                case InputChannelType.Unknown:
                default:
                    return AppResources.InputDeveviceType_Unknown;
            }
        }

        /// <summary>
        /// 入力デバイスタイプを表示用名称にコンバートします
        /// </summary>
        /// <param name="virtInpDevType">変換対象入力デバイスタイプ</param>
        /// <returns>入力デバイスの表示名</returns>
        public static string VirtualInputDeviceTypeDisplayedName(InputDeviceType virtInpDevType)
        {
            // The three multi-device types use their own InputDeveviceMType resources, while the
            // single-device types reuse the InputDeveviceType strings of the channel converter.
            switch (virtInpDevType)
            {
                case InputDeviceType.MultiIntegrated: return AppResources.InputDeveviceMType_MultiIntegrated;
                case InputDeviceType.MultiPushButton: return AppResources.InputDeveviceMType_MultiPushButton;
                case InputDeviceType.MultiLsPd: return AppResources.InputDeveviceMType_MultiLsPd;
                case InputDeviceType.PushButton: return AppResources.InputDeveviceType_PushButton;
                case InputDeviceType.MotionDetector:  return AppResources.InputDeveviceType_MotionDetector;
                case InputDeviceType.LightSensor: return AppResources.InputDeveviceType_LightSensor;
                // Unknown and unlisted device types return the same unknown label as the channel
                // converter.
                case InputDeviceType.Unknown:
                default:
                    return AppResources.InputDeveviceType_Unknown;
            }
        }

    }
}
