/*
 * Presents a controller configuration as a flat set of typed properties, while the actual values
 * live in two parameter holders: Info for the name and description, and ConfigParameters for every
 * other setting. Each override reads or writes through a holder in one of three ways: through a
 * parameter's Value, through GetValue/SetValue with a GroupIdType for per-group settings, or by
 * assigning a holder member directly. The public constructor builds both holders from a parameter
 * factory and the controller type, then applies the SingleOffice profile. Clone goes through the
 * private constructor and copies each holder with its own Clone, and Equals and GetHashCode use
 * the holders plus the controller type.
 */
namespace Syrovio.Bt.Core.ControllerCommunication.Controller.Configuration
{
    using System;
    using global::Syrovio.Bt.Core.ControllerCommunication.BleParameters;
    using global::Syrovio.Bt.Core.ControllerCommunication.BleParameters.Configuration;
    using global::Syrovio.Bt.Core.Models;
    using global::Syrovio.Bt.Core.Models.Enums;
    using global::Syrovio.Bt.Core.Models.HCL;
    using global::Syrovio.Bt.Core.Models.InputDevice;
    using SQLite;
    using SQLiteNetExtensions.Attributes;
    using Newtonsoft.Json;

    /// <summary>
    /// Stores no setting values of its own. Every overriding property forwards to Info or
    /// ConfigParameters, so both must be assigned before any of them is read or written, or the
    /// access throws a NullReferenceException.
    /// </summary>
    public class ConfigurationParametersProxy : Configuration
    {
        /// <summary>
        /// Ignore keeps this holder out of SQLite column mapping and JsonIgnore keeps it out of
        /// Json.NET output. The setter is private, so only the constructors and Clone's object
        /// initializer can replace it.
        /// </summary>
        [Ignore, JsonIgnore]
        public ConfigInfo Info { get; private set; }

        /// <summary>
        /// The getter and setter both go through Info.Name.Value, so renaming changes the Info
        /// parameter itself. With Info null, as right after the private constructor, either
        /// accessor throws.
        /// </summary>
        public override string Name
        {
            get
            {
                return this.Info.Name.Value;
            }

            set
            {
                this.Info.Name.Value = value;
            }
        }

        /// <summary>
        /// Works like Name, backed by the Description parameter in Info.
        /// </summary>
        public override string Description
        {
            get
            {
                return this.Info.Description.Value;
            }

            set
            {
                this.Info.Description.Value = value;
            }
        }

        /// <summary>
        /// Same attributes as Info, so SQLite mapping and Json.NET serialization skip it. Every
        /// property below except Name and Description depends on this holder.
        /// </summary>
        [Ignore, JsonIgnore]
        public ConfigParameters ConfigParameters { get; private set; }

        /// <summary>
        /// The pattern for single-valued settings: the getter returns the matching parameter's
        /// Value and the setter assigns it. No range or consistency check happens in this class, so
        /// any limits are up to the parameter objects.
        /// </summary>
        public override bool DayLightRegulation
        {
            get
            {
                return this.ConfigParameters.DayLightRegulation.Value;
            }

            set
            {
                this.ConfigParameters.DayLightRegulation.Value = value;
            }
        }

        /// <summary>
        /// The pattern for per-group settings: one shared DayLightRegulationGroups object holds a
        /// value per group, and Group1 to Group4 read and write different slots of it through
        /// GroupIdType. Setting Group2 to true leaves the Group1, Group3 and Group4 slots
        /// unchanged.
        /// </summary>
        public override bool DayLightRegulationGroup1
        {
            get
            {
                return this.ConfigParameters.DayLightRegulationGroups.GetValue(GroupIdType.GroupId1);
            }

            set
            {
                this.ConfigParameters.DayLightRegulationGroups.SetValue(value, GroupIdType.GroupId1);
            }
        }

        public override bool DayLightRegulationGroup2
        {
            get
            {
                return this.ConfigParameters.DayLightRegulationGroups.GetValue(GroupIdType.GroupId2);
            }

            set
            {
                this.ConfigParameters.DayLightRegulationGroups.SetValue(value, GroupIdType.GroupId2);
            }
        }

        public override bool DayLightRegulationGroup3
        {
            get
            {
                return this.ConfigParameters.DayLightRegulationGroups.GetValue(GroupIdType.GroupId3);
            }

            set
            {
                this.ConfigParameters.DayLightRegulationGroups.SetValue(value, GroupIdType.GroupId3);
            }
        }

        public override bool DayLightRegulationGroup4
        {
            get
            {
                return this.ConfigParameters.DayLightRegulationGroups.GetValue(GroupIdType.GroupId4);
            }

            set
            {
                this.ConfigParameters.DayLightRegulationGroups.SetValue(value, GroupIdType.GroupId4);
            }
        }

        public override bool LsAutomaticSwitchOff
        {
            get
            {
                return this.ConfigParameters.LsAutomaticSwitchOff.Value;
            }

            set
            {
                this.ConfigParameters.LsAutomaticSwitchOff.Value = value;
            }
        }

        public override bool LsAutomaticSwitchOn
        {
            get
            {
                return this.ConfigParameters.LsAutomaticSwitchOn.Value;
            }

            set
            {
                this.ConfigParameters.LsAutomaticSwitchOn.Value = value;
            }
        }

        /// <summary>
        /// Daylight regulation offsets are exposed for groups 2 to 4 only; this class has no offset
        /// property for group 1.
        /// </summary>
        public override byte DayLightRegulationOffsetGroup2
        {
            get
            {
                return this.ConfigParameters.DayLightRegulationOffsetGroups.GetValue(GroupIdType.GroupId2);
            }

            set
            {
                this.ConfigParameters.DayLightRegulationOffsetGroups.SetValue(value, GroupIdType.GroupId2);
            }
        }

        public override byte DayLightRegulationOffsetGroup3
        {
            get
            {
                return this.ConfigParameters.DayLightRegulationOffsetGroups.GetValue(GroupIdType.GroupId3);
            }

            set
            {
                this.ConfigParameters.DayLightRegulationOffsetGroups.SetValue(value, GroupIdType.GroupId3);
            }
        }

        public override byte DayLightRegulationOffsetGroup4
        {
            get
            {
                return this.ConfigParameters.DayLightRegulationOffsetGroups.GetValue(GroupIdType.GroupId4);
            }

            set
            {
                this.ConfigParameters.DayLightRegulationOffsetGroups.SetValue(value, GroupIdType.GroupId4);
            }
        }
      
        /// <summary>
        /// Typed as byte, so callers can pass only 0 to 255; anything narrower has to come from the
        /// Tolerance parameter.
        /// </summary>
        public override byte Tolerance
        {
            get
            {
                return this.ConfigParameters.Tolerance.Value;
            }

            set
            {
                this.ConfigParameters.Tolerance.Value = value;
            }
        }

        /// <summary>
        /// A ushort setting, limited by its type to 0 to 65535.
        /// </summary>
        public override ushort RegulationValue
        {
            get
            {
                return this.ConfigParameters.RegulationValue.Value;
            }

            set
            {
                this.ConfigParameters.RegulationValue.Value = value;
            }
        }

        public override bool MotionDetection
        {
            get
            {
                return this.ConfigParameters.MotionDetection.Value;
            }

            set
            {
                this.ConfigParameters.MotionDetection.Value = value;
            }
        }

        /// <summary>
        /// Forwarded unchanged to MdInhibitTime.Value as a ushort; this class does no unit
        /// conversion.
        /// </summary>
        public override ushort MdInhibitTime
        {
            get
            {
                return this.ConfigParameters.MdInhibitTime.Value;
            }

            set
            {
                this.ConfigParameters.MdInhibitTime.Value = value;
            }
        }

        public override bool MdAutomaticSwitchOn
        {
            get
            {
                return this.ConfigParameters.MdAutomaticSwitchOn.Value;
            }

            set
            {
                this.ConfigParameters.MdAutomaticSwitchOn.Value = value;
            }
        }

        /// <summary>
        /// Backed by its own parameter, separate from MdInhibitTime and StandByTime, so changing
        /// one leaves the others alone.
        /// </summary>
        public override ushort SwitchOffDelayTime
        {
            get
            {
                return this.ConfigParameters.SwitchOffDelayTime.Value;
            }

            set
            {
                this.ConfigParameters.SwitchOffDelayTime.Value = value;
            }
        }

        /// <summary>
        /// The on/off state and the StandByLevel value are separate parameters. Turning the state
        /// off here does not clear the stored level.
        /// </summary>
        public override bool StandByLevelState
        {
            get
            {
                return this.ConfigParameters.StandByLevelState.Value;
            }

            set
            {
                this.ConfigParameters.StandByLevelState.Value = value;
            }
        }

        /// <summary>
        /// The common stand-by level is separate from the per-group slots in StandByLevelGroups;
        /// writing one never updates the other here.
        /// </summary>
        public override byte StandByLevel
        {
            get
            {
                return this.ConfigParameters.StandByLevel.Value;
            }

            set
            {
                this.ConfigParameters.StandByLevel.Value = value;
            }
        }

        /// <summary>
        /// Same per-group pattern as the daylight regulation groups, over the StandByLevelGroups
        /// object.
        /// </summary>
        public override byte StandByLevelGroup1
        {
            get
            {
                return this.ConfigParameters.StandByLevelGroups.GetValue(GroupIdType.GroupId1);
            }

            set
            {
                this.ConfigParameters.StandByLevelGroups.SetValue(value, GroupIdType.GroupId1);
            }
        }

        public override byte StandByLevelGroup2
        {
            get
            {
                return this.ConfigParameters.StandByLevelGroups.GetValue(GroupIdType.GroupId2);
            }

            set
            {
                this.ConfigParameters.StandByLevelGroups.SetValue(value, GroupIdType.GroupId2);
            }
        }

        public override byte StandByLevelGroup3
        {
            get
            {
                return this.ConfigParameters.StandByLevelGroups.GetValue(GroupIdType.GroupId3);
            }

            set
            {
                this.ConfigParameters.StandByLevelGroups.SetValue(value, GroupIdType.GroupId3);
            }
        }

        public override byte StandByLevelGroup4
        {
            get
            {
                return this.ConfigParameters.StandByLevelGroups.GetValue(GroupIdType.GroupId4);
            }

            set
            {
                this.ConfigParameters.StandByLevelGroups.SetValue(value, GroupIdType.GroupId4);
            }
        }

        public override ushort StandByTime
        {
            get
            {
                return this.ConfigParameters.StandByTime.Value;
            }

            set
            {
                this.ConfigParameters.StandByTime.Value = value;
            }
        }

        /// <summary>
        /// Accepts any StatesAfterFailure value, including a numeric cast with no named member,
        /// because nothing here validates the enum.
        /// </summary>
        public override StatesAfterFailure StateAfterPowerFailure
        {
            get
            {
                return this.ConfigParameters.StateAfterPowerFailure.Value;
            }

            set
            {
                this.ConfigParameters.StateAfterPowerFailure.Value = value;
            }
        }

        /// <summary>
        /// MaxLightLevel and MinLightLevel are written independently, so this class does not
        /// enforce any ordering between them.
        /// </summary>
        public override byte MaxLightLevel
        {
            get
            {
                return this.ConfigParameters.MaxLightLevel.Value;
            }

            set
            {
                this.ConfigParameters.MaxLightLevel.Value = value;
            }
        }

        /// <summary>
        /// Per-group maximum levels; slot access goes through MaxLightLevelGroups with the matching
        /// GroupIdType.
        /// </summary>
        public override byte MaxLightLevelGroup1
        {
            get
            {
                return this.ConfigParameters.MaxLightLevelGroups.GetValue(GroupIdType.GroupId1);
            }

            set
            {
                this.ConfigParameters.MaxLightLevelGroups.SetValue(value, GroupIdType.GroupId1);
            }
        }

        public override byte MaxLightLevelGroup2
        {
            get
            {
                return this.ConfigParameters.MaxLightLevelGroups.GetValue(GroupIdType.GroupId2);
            }

            set
            {
                this.ConfigParameters.MaxLightLevelGroups.SetValue(value, GroupIdType.GroupId2);
            }
        }

        public override byte MaxLightLevelGroup3
        {
            get
            {
                return this.ConfigParameters.MaxLightLevelGroups.GetValue(GroupIdType.GroupId3);
            }

            set
            {
                this.ConfigParameters.MaxLightLevelGroups.SetValue(value, GroupIdType.GroupId3);
            }
        }

        public override byte MaxLightLevelGroup4
        {
            get
            {
                return this.ConfigParameters.MaxLightLevelGroups.GetValue(GroupIdType.GroupId4);
            }

            set
            {
                this.ConfigParameters.MaxLightLevelGroups.SetValue(value, GroupIdType.GroupId4);
            }
        }

        /// <summary>
        /// Common minimum level, kept apart from the MinLightLevelGroups slots below.
        /// </summary>
        public override byte MinLightLevel
        {
            get
            {
                return this.ConfigParameters.MinLightLevel.Value;
            }

            set
            {
                this.ConfigParameters.MinLightLevel.Value = value;
            }
        }


        /// <summary>
        /// Per-group minimum levels over MinLightLevelGroups, indexed the same way as the maximum
        /// levels.
        /// </summary>
        public override byte MinLightLevelGroup1
        {
            get
            {
                return this.ConfigParameters.MinLightLevelGroups.GetValue(GroupIdType.GroupId1);
            }

            set
            {
                this.ConfigParameters.MinLightLevelGroups.SetValue(value, GroupIdType.GroupId1);
            }
        }

        public override byte MinLightLevelGroup2
        {
            get
            {
                return this.ConfigParameters.MinLightLevelGroups.GetValue(GroupIdType.GroupId2);
            }

            set
            {
                this.ConfigParameters.MinLightLevelGroups.SetValue(value, GroupIdType.GroupId2);
            }
        }

        public override byte MinLightLevelGroup3
        {
            get
            {
                return this.ConfigParameters.MinLightLevelGroups.GetValue(GroupIdType.GroupId3);
            }

            set
            {
                this.ConfigParameters.MinLightLevelGroups.SetValue(value, GroupIdType.GroupId3);
            }
        }

        public override byte MinLightLevelGroup4
        {
            get
            {
                return this.ConfigParameters.MinLightLevelGroups.GetValue(GroupIdType.GroupId4);
            }

            set
            {
                this.ConfigParameters.MinLightLevelGroups.SetValue(value, GroupIdType.GroupId4);
            }
        }

        /// <summary>
        /// A byte code rather than an enum, so this class places no limit on which mode numbers can
        /// be stored.
        /// </summary>
        public override byte SwitchOnMode
        {
            get
            {
                return this.ConfigParameters.SwitchOnMode.Value;
            }

            set
            {
                this.ConfigParameters.SwitchOnMode.Value = value;
            }
        }


        /// <summary>
        /// Per-group switch-on modes live in SwitchOnModeGroups, independent of the common
        /// SwitchOnMode above.
        /// </summary>
        public override byte SwitchOnModeGroup1
        {
            get
            {
                return this.ConfigParameters.SwitchOnModeGroups.GetValue(GroupIdType.GroupId1);
            }

            set
            {
                this.ConfigParameters.SwitchOnModeGroups.SetValue(value, GroupIdType.GroupId1);
            }
        }

        public override byte SwitchOnModeGroup2
        {
            get
            {
                return this.ConfigParameters.SwitchOnModeGroups.GetValue(GroupIdType.GroupId2);
            }

            set
            {
                this.ConfigParameters.SwitchOnModeGroups.SetValue(value, GroupIdType.GroupId2);
            }
        }

        public override byte SwitchOnModeGroup3
        {
            get
            {
                return this.ConfigParameters.SwitchOnModeGroups.GetValue(GroupIdType.GroupId3);
            }

            set
            {
                this.ConfigParameters.SwitchOnModeGroups.SetValue(value, GroupIdType.GroupId3);
            }
        }

        public override byte SwitchOnModeGroup4
        {
            get
            {
                return this.ConfigParameters.SwitchOnModeGroups.GetValue(GroupIdType.GroupId4);
            }

            set
            {
                this.ConfigParameters.SwitchOnModeGroups.SetValue(value, GroupIdType.GroupId4);
            }
        }

        /// <summary>
        /// Common switch-on level; the per-group values follow in SwitchOnLevelGroups.
        /// </summary>
        public override byte SwitchOnLevel
        {
            get
            {
                return this.ConfigParameters.SwitchOnLevel.Value;
            }

            set
            {
                this.ConfigParameters.SwitchOnLevel.Value = value;
            }
        }


        public override byte SwitchOnLevelGroup1
        {
            get
            {
                return this.ConfigParameters.SwitchOnLevelGroups.GetValue(GroupIdType.GroupId1);
            }

            set
            {
                this.ConfigParameters.SwitchOnLevelGroups.SetValue(value, GroupIdType.GroupId1);
            }
        }

        public override byte SwitchOnLevelGroup2
        {
            get
            {
                return this.ConfigParameters.SwitchOnLevelGroups.GetValue(GroupIdType.GroupId2);
            }

            set
            {
                this.ConfigParameters.SwitchOnLevelGroups.SetValue(value, GroupIdType.GroupId2);
            }
        }

        public override byte SwitchOnLevelGroup3
        {
            get
            {
                return this.ConfigParameters.SwitchOnLevelGroups.GetValue(GroupIdType.GroupId3);
            }

            set
            {
                this.ConfigParameters.SwitchOnLevelGroups.SetValue(value, GroupIdType.GroupId3);
            }
        }

        public override byte SwitchOnLevelGroup4
        {
            get
            {
                return this.ConfigParameters.SwitchOnLevelGroups.GetValue(GroupIdType.GroupId4);
            }

            set
            {
                this.ConfigParameters.SwitchOnLevelGroups.SetValue(value, GroupIdType.GroupId4);
            }
        }

        /// <summary>
        /// Enum-typed like StateAfterPowerFailure and forwarded without any check.
        /// </summary>
        public override TwDetectionModes TwDetectionMode
        {
            get
            {
                return this.ConfigParameters.TwDetectionMode.Value;
            }

            set
            {
                this.ConfigParameters.TwDetectionMode.Value = value;
            }
        }

        /// <summary>
        /// A ushort forwarded as is. Nothing here checks it against MinTwLevel, MaxTwLevel or the
        /// physical colour-temperature limits.
        /// </summary>
        public override ushort SwitchOnColorTemp
        {
            get
            {
                return this.ConfigParameters.SwitchOnColorTemp.Value;
            }

            set
            {
                this.ConfigParameters.SwitchOnColorTemp.Value = value;
            }
        }

        /// <summary>
        /// MaxTwLevel and MinTwLevel are separate parameters with no ordering check in this class.
        /// </summary>
        public override ushort MaxTwLevel
        {
            get
            {
                return this.ConfigParameters.MaxTwLevel.Value;
            }

            set
            {
                this.ConfigParameters.MaxTwLevel.Value = value;
            }
        }

        public override ushort MinTwLevel
        {
            get
            {
                return this.ConfigParameters.MinTwLevel.Value;
            }

            set
            {
                this.ConfigParameters.MinTwLevel.Value = value;
            }
        }

        /// <summary>
        /// PhysMaxCtLevel and PhysMinCtLevel are exposed with setters like the other settings, and
        /// this class does not tie them to the Tw levels.
        /// </summary>
        public override ushort PhysMaxCtLevel
        {
            get
            {
                return this.ConfigParameters.PhysMaxCtLevel.Value;
            }

            set
            {
                this.ConfigParameters.PhysMaxCtLevel.Value = value;
            }
        }

        public override ushort PhysMinCtLevel
        {
            get
            {
                return this.ConfigParameters.PhysMinCtLevel.Value;
            }

            set
            {
                this.ConfigParameters.PhysMinCtLevel.Value = value;
            }
        }

        /// <summary>
        /// A single byte forwarded to ErrorFilter.Value; the class gives no meaning to individual
        /// bits or values.
        /// </summary>
        public override byte ErrorFilter
        {
            get
            {
                return this.ConfigParameters.ErrorFilter.Value;
            }

            set
            {
                this.ConfigParameters.ErrorFilter.Value = value;
            }
        }

        /// <summary>
        /// Enum-typed, read and written through the parameter's Value like the other enum settings.
        /// </summary>
        public override PushButtonBehaviours PushButtonBehaviour
        {
            get
            {
                return this.ConfigParameters.PushButtonBehaviour.Value;
            }

            set
            {
                this.ConfigParameters.PushButtonBehaviour.Value = value;
            }
        }

        /// <summary>
        /// Unlike the settings above, this one has no Value wrapper: the setter replaces the
        /// IpbFunctionalSet member held by ConfigParameters outright.
        /// </summary>
        public override IpbFunctionalSet IntegratedPushButtonBehaviour
        {
            get
            {
                return this.ConfigParameters.IntegratedPushButtonBehaviour;
            }

            set
            {
                this.ConfigParameters.IntegratedPushButtonBehaviour = value;
            }
        }

        /// <summary>
        /// DaliParamSystemFailureLevel and DaliParamPowerOnLevel are separate byte parameters,
        /// forwarded like the other levels.
        /// </summary>
        public override byte DaliParamSystemFailureLevel
        {
            get
            {
                return this.ConfigParameters.DaliParamSystemFailureLevel.Value;
            }

            set
            {
                this.ConfigParameters.DaliParamSystemFailureLevel.Value = value;
            }
        }

        public override byte DaliParamPowerOnLevel
        {
            get
            {
                return this.ConfigParameters.DaliParamPowerOnLevel.Value;
            }

            set
            {
                this.ConfigParameters.DaliParamPowerOnLevel.Value = value;
            }
        }

        /// <summary>
        /// Also assigned directly on ConfigParameters rather than through a parameter Value.
        /// Omitting this. changes nothing, because the member is the same holder property.
        /// </summary>
        public override bool GroupingEnabled
        {
            get
            {
                return ConfigParameters.GroupingEnabled;
            }

            set
            {
                ConfigParameters.GroupingEnabled = value;
            }
        }

        /// <summary>
        /// Group names are plain strings passed straight through; this class neither rejects null
        /// nor trims the value.
        /// </summary>
        public override string Group1Name
        {
            get
            {
                return ConfigParameters.Group1Name;
            }

            set
            {
                ConfigParameters.Group1Name = value;
            }
        }

        public override string Group2Name
        {
            get
            {
                return ConfigParameters.Group2Name;
            }

            set
            {
                ConfigParameters.Group2Name = value;
            }
        }

        public override string Group3Name
        {
            get
            {
                return ConfigParameters.Group3Name;
            }

            set
            {
                ConfigParameters.Group3Name = value;
            }
        }

        public override string Group4Name
        {
            get
            {
                return ConfigParameters.Group4Name;
            }

            set
            {
                ConfigParameters.Group4Name = value;
            }
        }

        /// <summary>
        /// Only one curve, HclCurve1, is exposed, and the setter replaces the member on
        /// ConfigParameters directly.
        /// </summary>
        public override HclCurve HclCurve1
        {
            get
            {
                return ConfigParameters.HclCurve1;
            }

            set
            {
                ConfigParameters.HclCurve1 = value;
            }
        }

        /// <summary>
        /// Replaced wholesale by the setter; the getter hands out the member held by
        /// ConfigParameters.
        /// </summary>
        public override Scenes Scenes
        {
            get
            {
                return this.ConfigParameters.Scenes;
            }
            set
            {
                this.ConfigParameters.Scenes = value;
            }
        }

        /// <summary>
        /// Swarm settings use the same Value forwarding as the other scalar parameters.
        /// </summary>
        public override bool SwarmEnable
        {
            get
            {
                return this.ConfigParameters.SwarmEnable.Value;
            }

            set
            {
                this.ConfigParameters.SwarmEnable.Value = value;
            }
        }

        /// <summary>
        /// SwarmArea, SwarmRoom and SwarmZone are independent byte parameters, each limited by its
        /// type to 0 to 255.
        /// </summary>
        public override byte SwarmArea
        {
            get
            {
                return this.ConfigParameters.SwarmArea.Value;
            }

            set
            {
                this.ConfigParameters.SwarmArea.Value = value;
            }
        }

        public override byte SwarmRoom
        {
            get
            {
                return this.ConfigParameters.SwarmRoom.Value;
            }

            set
            {
                this.ConfigParameters.SwarmRoom.Value = value;
            }
        }

        public override byte SwarmZone
        {
            get
            {
                return this.ConfigParameters.SwarmZone.Value;
            }

            set
            {
                this.ConfigParameters.SwarmZone.Value = value;
            }
        }

        /// <summary>
        /// The only uint setting here, forwarded unchanged to SwarmTriggerZones.Value.
        /// </summary>
        public override uint SwarmTriggerZones
        {
            get
            {
                return this.ConfigParameters.SwarmTriggerZones.Value;
            }

            set
            {
                this.ConfigParameters.SwarmTriggerZones.Value = value;
            }
        }

        /// <summary>
        /// SwarmMdCmd, SwarmCentralOnCmd and SwarmCentralOffCmd share the SwarmCommands type but
        /// each has its own parameter.
        /// </summary>
        public override SwarmCommands SwarmMdCmd
        {
            get
            {
                return this.ConfigParameters.SwarmMdCmd.Value;
            }

            set
            {
                this.ConfigParameters.SwarmMdCmd.Value = value;
            }
        }

        public override SwarmCommands SwarmCentralOnCmd
        {
            get
            {
                return this.ConfigParameters.SwarmCentralOnCmd.Value;
            }

            set
            {
                this.ConfigParameters.SwarmCentralOnCmd.Value = value;
            }
        }

        public override SwarmCommands SwarmCentralOffCmd
        {
            get
            {
                return this.ConfigParameters.SwarmCentralOffCmd.Value;
            }

            set
            {
                this.ConfigParameters.SwarmCentralOffCmd.Value = value;
            }
        }

        /// <summary>
        /// Boolean swarm flags, forwarded like the other bool settings.
        /// </summary>
        public override bool SwarmRepeatMessage
        {
            get
            {
                return this.ConfigParameters.SwarmRepeatMessage.Value;
            }

            set
            {
                this.ConfigParameters.SwarmRepeatMessage.Value = value;
            }
        }

        public override bool SwarmRtcSync
        {
            get
            {
                return this.ConfigParameters.SwarmRtcSync.Value;
            }

            set
            {
                this.ConfigParameters.SwarmRtcSync.Value = value;
            }
        }

        /// <summary>
        /// Chains to the private constructor first, so Type and FwVersion are set before the
        /// holders are built.
        /// </summary>
        public ConfigurationParametersProxy(IParameterFactory parameterFactory, ControllerTypes type,
            Version fwVersion) : this(type, fwVersion)
        {
            // Starts with an empty name and description; both are reachable afterwards through
            // Name and Description.
            this.Info = new ConfigInfo(string.Empty, string.Empty, parameterFactory);
            // The controller type is passed in so the created parameter set matches that
            // controller.
            this.ConfigParameters = new ConfigParameters(parameterFactory, type);
            // Runs last, after both holders exist, because any overriding property used on this
            // instance dereferences them. Every new instance starts from the SingleOffice profile.
            this.SetProfile(ProfileType.SingleOffice, fwVersion);
        }

        /// <summary>
        /// Sets only Type and FwVersion and leaves Info and ConfigParameters null. Callers must
        /// assign both before using any overriding property, as Clone does.
        /// </summary>
        private ConfigurationParametersProxy(ControllerTypes type, Version fwVersion)
        {
            this.Type = type;
            this.FwVersion = fwVersion;
        }

        /// <summary>
        /// Builds a new proxy with the same Type and FwVersion and with holders produced by their
        /// own Clone methods. It does not call SetProfile, so the copy keeps the source's values
        /// instead of being reset to a profile.
        /// </summary>
        public override Configuration Clone()
        {
            // The object initializer assigns the holders right after the private constructor
            // returns, which the private setters permit because this code is inside the class.
            var result = new ConfigurationParametersProxy(this.Type, this.FwVersion)
            {
                ConfigParameters = this.ConfigParameters.Clone(),
                Info = this.Info.Clone()
            };
            return result;
        }

        /// <summary>
        /// A null argument, or any object that is not a ConfigurationParametersProxy, gives false
        /// before any member is compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            var newObj = obj as ConfigurationParametersProxy;

            // Compares ConfigParameters, Info and Type. FwVersion is not part of the comparison,
            // so two proxies that differ only in firmware version are equal.
            return newObj != null && this.ConfigParameters.Equals(newObj.ConfigParameters) &&
                   this.Info.Equals(newObj.Info) && this.Type == newObj.Type;
        }

        /// <summary>
        /// Folds the same three members that Equals compares, so objects that are equal under
        /// Equals get equal hashes as long as the holders' own hashes agree with their Equals.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = 0;
            // Each step multiplies the running value by 397 and XORs in the next member. For
            // example, with Type as 3 the value becomes 3, and the next step computes 1191 XOR the
            // Info hash. Overflow wraps in C#'s default unchecked context.
            hashCode = (hashCode * 397) ^ (int)this.Type;

            // A null holder adds 0 instead of throwing, so hashing works even on an instance whose
            // holders were never assigned.
            hashCode = (hashCode * 397) ^ (this.Info?.GetHashCode() ?? 0);
            hashCode = (hashCode * 397) ^ (this.ConfigParameters?.GetHashCode() ?? 0);
            return hashCode;
        }
    }
}
