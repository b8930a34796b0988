/*
 * Works out and sets the active operating mode by comparing configuration property values with
 * per-mode reference values. The base class passes the mode and property dictionaries to
 * OnConfigurationChange, which stores them, and every other public method depends on that having
 * happened. Reading scans the modes for the first one whose reference values agree with the live
 * properties, then three static tables turn its name into a selection or report enum. Setting goes
 * the other way, from enum to name to mode, and writes the mode's reference values into the live
 * properties.
 */
using MvvmCross.Plugin.Messenger;
using Syrovio.TFTBackend.ConfigurationService.Contracts;
using Syrovio.TFTBackend.ConfigurationService.DataModel;
using Syrovio.TFTBackend.DataModel.Data.Contracts;
using Syrovio.TFTBackend.DataModel.Feature.Helper;
using System.Collections.Generic;
using System.Linq;

namespace Syrovio.TFTBackend.DataModel.Data
{
    public class OperatingModeData : FeatureImpl, IOperatingModeData
    {
        /// <summary>
        /// None maps to null, so an unlisted or null name falls through to the second table; for
        /// example, a mode named "DALI" finds no entry here and is resolved by _enumToMode4Dim to
        /// OnOff.
        /// </summary>
        private static readonly Dictionary<OperatingModeEnum, string> _enumToMode1Dim =
            new Dictionary<OperatingModeEnum, string>
            {
                { OperatingModeEnum.None, null },
                { OperatingModeEnum.OnOff, "On/Off"},
                { OperatingModeEnum.AstroDim, "AstroDIM" },
            };

        private static readonly Dictionary<OperatingModeEnum, string> _enumToMode4Dim =
            new Dictionary<OperatingModeEnum, string>
            {
                { OperatingModeEnum.None, null },
                { OperatingModeEnum.OnOff, "DALI"},
                { OperatingModeEnum.AstroDim, "AstroDIM (DALI)" },
            };

        /// <summary>
        /// Covers more modes than the two selection tables; a name missing here yields the enum's
        /// default value and a null report name.
        /// </summary>
        private static readonly Dictionary<OperatingModeReportEnum, string> _enumToModeReport =
            new Dictionary<OperatingModeReportEnum, string>
            {
                { OperatingModeReportEnum.None, null },
                { OperatingModeReportEnum.OnOff, "On/Off"},
                { OperatingModeReportEnum.AstroDim, "AstroDIM" },
                { OperatingModeReportEnum.StepDim_AstroDim_Dali_WiringSelection, "StepDIM/AstroDIM/DALI (wiring selection)" },
                { OperatingModeReportEnum.AstroDim_Dali, "AstroDIM (DALI)" },
                { OperatingModeReportEnum.AstroDim_PresenceDetection_Dali, "AstroDIM + Presence Detection (DALI)" },
                { OperatingModeReportEnum.StepDim_Dali, "StepDIM (DALI)" },
                { OperatingModeReportEnum.StepDimInverse_Dali, "StepDIM inverse (DALI)" },
                { OperatingModeReportEnum.Autodetect_OnOff_StepDimInverse_Dali, "Autodetect, On/OFF-StepDIM inverse (DALI)" },
                { OperatingModeReportEnum.Autodetect_AstroDim_StepDimInverse_Dali, "Autodetect, AstroDIM-StepDIM inverse (DALI)" },
                { OperatingModeReportEnum.MainsDim_Dali, "MainsDIM (DALI)" },
                { OperatingModeReportEnum.Dali, "DALI" },

            };

        /// <summary>
        /// Reference properties named here are neither compared when detecting a mode nor written
        /// when setting one.
        /// </summary>
        private static readonly IList<string> _propertiesToExclude = new List<string> 
        {
            "OperatingMode",
        }; 

        /// <summary>
        /// Both dictionaries stay null until the first OnConfigurationChange call.
        /// </summary>
        private Dictionary<string, OperatingMode> _operatingModesDictonary { get; set; }

        private Dictionary<string, EcgProperty> _propertyDictonary { get; set; }

        public OperatingModeData(IMvxMessenger messenger, IConfigurationService configurationService) : base(messenger, configurationService) {
            Init();
        }

        public void Init()
        {
        }

        /// <summary>
        /// Returns the first mode in dictionary order whose reference values all match, comparing
        /// the live IntValue and the reference value as strings; for example, a reference MinLevel
        /// of "10" matches a live MinLevel of 10. A reference property missing from the live
        /// dictionary is skipped, so a mode with nothing to check matches at once. With no match, a
        /// mode with a null name is returned.
        /// </summary>
        public OperatingMode GetCurrentOperatingMode()
        {
            foreach (OperatingMode operatingMode in _operatingModesDictonary.Values)
            {
                bool allPropertysMatch = true;
                foreach (string propertyName in operatingMode.ReferencePropertyDictonary.Keys.Except(_propertiesToExclude))
                {
                    EcgProperty ecgProperty;
                    if (_propertyDictonary.TryGetValue(propertyName, out ecgProperty))
                    {
                        if (ecgProperty.Value.IntValue.ToString() != operatingMode.ReferencePropertyDictonary[propertyName].ToString())
                        {
                            allPropertysMatch = false;
                            break;
                        }
                    }
                }
                if (allPropertysMatch)
                {
                    return operatingMode;
                }
            }
            return new OperatingMode(null);
        }

        /// <summary>
        /// On no match FirstOrDefault gives a default pair whose null Value triggers the
        /// second-table lookup; a null mode name hits the None entry in both tables, so it ends as
        /// None.
        /// </summary>
        public OperatingModeEnum GetCurrentOperatingModeEnum()
        {
            OperatingMode operatingMode = GetCurrentOperatingMode();
            KeyValuePair<OperatingModeEnum, string> enumModePair =
                _enumToMode1Dim.FirstOrDefault(om => om.Value == operatingMode.Name);

            var operatingModeEnum = enumModePair.Key;

            if (string.IsNullOrEmpty(enumModePair.Value))
            {
                operatingModeEnum = _enumToMode4Dim.FirstOrDefault(om => om.Value == operatingMode.Name).Key;
            }

            return operatingModeEnum;         
        }

        public OperatingModeReportEnum GetCurrentReportOperatingModeEnum()
        {
            var operatingMode = GetCurrentOperatingMode();
            var enumModePair = _enumToModeReport.FirstOrDefault(om => om.Value == operatingMode.Name);
            var operatingModeEnum = enumModePair.Key;

            return operatingModeEnum;
        }

        /// <summary>
        /// The returned value equals the mode name when that name is listed, and is null otherwise.
        /// </summary>
        public string GetCurrentReportOperatingModeName()
        {
            var operatingMode = GetCurrentOperatingMode();
            var enumModePair = _enumToModeReport.FirstOrDefault(om => om.Value == operatingMode.Name);

            return enumModePair.Value;
        }

        /// <summary>
        /// Each reference value goes through ulong.Parse, so a non-numeric value throws
        /// FormatException; properties missing from the live dictionary are left untouched.
        /// </summary>
        public void SetOperatingMode(OperatingMode operatingMode)
        {
            foreach (string propertyName in operatingMode.ReferencePropertyDictonary.Keys.Except(_propertiesToExclude))
            {
                EcgProperty ecgProperty;
                if (_propertyDictonary.TryGetValue(propertyName, out ecgProperty))
                {
                    ecgProperty.Value.IntValue = ulong.Parse(operatingMode.ReferencePropertyDictonary[propertyName]);
                }
            }
        }

        /// <summary>
        /// The second table is tried only when the first cannot resolve the enum to a mode in the
        /// current configuration: OnOff first tries "On/Off", then "DALI".
        /// </summary>
        public void SetOperatingModeEnum(OperatingModeEnum operatingModeEnum)
        {
            if (!SetOperatingModeEnum(_enumToMode1Dim, operatingModeEnum))
            {
                SetOperatingModeEnum(_enumToMode4Dim, operatingModeEnum);
            }
        }

        /// <summary>
        /// Returns false, writing nothing, when the enum is absent from the table, maps to null, or
        /// names a mode the current configuration lacks.
        /// </summary>
        private bool SetOperatingModeEnum(Dictionary<OperatingModeEnum, string> dictionary, OperatingModeEnum operatingModeEnum)
        {
            string operatingModeName;
            OperatingMode operatingMode;
            if (dictionary.TryGetValue(operatingModeEnum, out operatingModeName) &&
                operatingModeName != null &&
                _operatingModesDictonary.TryGetValue(operatingModeName, out operatingMode))
            {
                SetOperatingMode(operatingMode);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Keeps the dictionaries handed over by the base class once its mapped fields are bound,
        /// replacing any earlier ones.
        /// </summary>
        public override void OnConfigurationChange(Dictionary<string, OperatingMode> operatingModesDictonary,
            Dictionary<string, EcgProperty> propertyDictonary)
        {
            _operatingModesDictonary = operatingModesDictonary;
            _propertyDictonary = propertyDictonary;
        }
    }
}
