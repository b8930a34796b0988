/*
 * Holds one controller's full settings record, which is stored as a SQLite row, serialized through
 * data-contract attributes, and compared by value. Firmware version, integrated push-button set,
 * HCL curve and scenes sit in nullable backing fields; their getters return a default object when
 * the field is null, and the text-blob attributes store them in the matching string properties.
 * Instances come from the profile constructors or as copies: Clone calls the copy constructor,
 * which copies Id and Type and then calls Apply for everything else. Equals, GetHashCode and the
 * == and != operators all compare the same set of properties.
 */
using System;
using Newtonsoft.Json;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Configuration;
using Syrovio.Bt.Core.Models.Enums;
using Syrovio.Bt.Core.Models.InputDevice;
using SQLite;
using System.Runtime.Serialization;
using SQLiteNetExtensions.Attributes;
using Syrovio.Bt.Core.Models.HCL;
using Syrovio.Bt.Core.Models;

namespace Syrovio.Bt.Core.ControllerCommunication.Controller.Configuration
{
    /// <summary>
    /// The KnownType attributes list the concrete types of the nested setting objects, so the
    /// data-contract serializer accepts them inside this contract's namespace.
    /// </summary>
    [KnownType(typeof(IpbFunctionalSet))]
    [KnownType(typeof(HclCurve))]
    [DataContract(Name = "Configuration", Namespace = "http://schemas.syrovio.com/2017/03/LUXeye")]
    public class Configuration : IEquatable<Configuration>
    {
        /// <summary>
        /// Backing field for FwVersion; null until a version is assigned, and the getter stands in
        /// a zero version while it is null.
        /// </summary>
        private Version _fwVersion;
        /// <summary>
        /// Backing fields for the three nested setting objects; the getters below return a new
        /// default object when one of these is null.
        /// </summary>
        private IpbFunctionalSet _ipbFunctionalSet;
        private HclCurve _hclCurve1;
        private Scenes _scenesList;

        /// <summary>
        /// SQLite assigns this key on insert, and both serializers skip it, so a deserialized
        /// configuration has Id 0 until it is stored.
        /// </summary>
        [PrimaryKey, AutoIncrement]
        [JsonIgnore]
        [IgnoreDataMember]
        public int Id { get; set; }

        [DataMember] public ControllerTypes Type { get; set; }

        /// <summary>
        /// TextBlob stores the Version as text in FwVersionString, because SQLite has no column
        /// type for it.
        /// </summary>
        [DataMember]
        [TextBlob("FwVersionString")]
        public Version FwVersion
        {
            get => _fwVersion ?? new Version(0, 0, 0, 0);
            set => _fwVersion = new Version(value?.Major ?? 0, value?.Minor ?? 0, value?.Build ?? 0, 0);
        }

        /// <summary>
        /// Only the text-blob layer uses this column; it carries no DataMember, so it is left out
        /// of serialized output.
        /// </summary>
        public string FwVersionString { get; set; }

        /// <summary>
        /// Unique makes SQLite put a unique index on this column, so inserting a second row with
        /// the same Name fails.
        /// </summary>
        [DataMember]
        [Unique]
        public virtual string Name { get; set; }

        /// <summary>
        /// With EmitDefaultValue false, a null Description is left out of the data-contract output
        /// instead of being written as null.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public virtual string Description { get; set; }
        [DataMember]
        public virtual bool DayLightRegulation { get; set; }
        [DataMember]
        public virtual bool DayLightRegulationGroup1 { get; set; }
        [DataMember]
        public virtual bool DayLightRegulationGroup2 { get; set; }
        [DataMember]
        public virtual bool DayLightRegulationGroup3 { get; set; }
        [DataMember]
        public virtual bool DayLightRegulationGroup4 { get; set; }
        [DataMember]
        public virtual bool LsAutomaticSwitchOff { get; set; }
        [DataMember]
        public virtual bool LsAutomaticSwitchOn { get; set; }
        [DataMember]
        public virtual byte DayLightRegulationOffsetGroup2 { get; set; }
        [DataMember]
        public virtual byte DayLightRegulationOffsetGroup3 { get; set; }
        [DataMember]
        public virtual byte DayLightRegulationOffsetGroup4 { get; set; }
        [DataMember]
        public virtual byte Tolerance { get; set; }
        [DataMember]
        public virtual ushort RegulationValue { get; set; }
        [DataMember]
        public virtual bool MotionDetection { get; set; }
        [DataMember]
        public virtual ushort MdInhibitTime { get; set; }
        [DataMember]
        public virtual bool MdAutomaticSwitchOn { get; set; }
        [DataMember]
        public virtual ushort SwitchOffDelayTime { get; set; }
        [DataMember]
        public virtual bool StandByLevelState { get; set; }
        [DataMember]
        public virtual byte StandByLevel { get; set; }
        [DataMember]
        public virtual byte StandByLevelGroup1 { get; set; }
        [DataMember]
        public virtual byte StandByLevelGroup2 { get; set; }
        [DataMember]
        public virtual byte StandByLevelGroup3 { get; set; }
        [DataMember]
        public virtual byte StandByLevelGroup4 { get; set; }
        [DataMember]
        public virtual ushort StandByTime { get; set; }
        [DataMember]
        public virtual StatesAfterFailure StateAfterPowerFailure { get; set; }
        [DataMember]
        public virtual byte MaxLightLevel { get; set; }
        [DataMember]
        public virtual byte MaxLightLevelGroup1 { get; set; }
        [DataMember]
        public virtual byte MaxLightLevelGroup2 { get; set; }
        [DataMember]
        public virtual byte MaxLightLevelGroup3 { get; set; }
        [DataMember]
        public virtual byte MaxLightLevelGroup4 { get; set; }
        [DataMember]
        public virtual byte MinLightLevel { get; set; }
        [DataMember]
        public virtual byte MinLightLevelGroup1 { get; set; }
        [DataMember]
        public virtual byte MinLightLevelGroup2 { get; set; }
        [DataMember]
        public virtual byte MinLightLevelGroup3 { get; set; }
        [DataMember]
        public virtual byte MinLightLevelGroup4 { get; set; }
        [DataMember]
        public virtual byte SwitchOnMode { get; set; }
        [DataMember]
        public virtual byte SwitchOnModeGroup1 { get; set; }
        [DataMember]
        public virtual byte SwitchOnModeGroup2 { get; set; }
        [DataMember]
        public virtual byte SwitchOnModeGroup3 { get; set; }
        [DataMember]
        public virtual byte SwitchOnModeGroup4 { get; set; }
        [DataMember]
        public virtual byte SwitchOnLevel { get; set; }
        [DataMember]
        public virtual byte SwitchOnLevelGroup1 { get; set; }
        [DataMember]
        public virtual byte SwitchOnLevelGroup2 { get; set; }
        [DataMember]
        public virtual byte SwitchOnLevelGroup3 { get; set; }
        [DataMember]
        public virtual byte SwitchOnLevelGroup4 { get; set; }
        [DataMember]
        public virtual TwDetectionModes TwDetectionMode { get; set; }
        [DataMember]
        public virtual ushort SwitchOnColorTemp { get; set; }
        [DataMember]
        public virtual ushort MaxTwLevel { get; set; }
        [DataMember]
        public virtual ushort MinTwLevel { get; set; }
        [DataMember]
        public virtual ushort PhysMaxCtLevel { get; set; }
        [DataMember]
        public virtual ushort PhysMinCtLevel { get; set; }
        [DataMember]
        public virtual byte ErrorFilter { get; set; }
        [DataMember]
        public virtual PushButtonBehaviours PushButtonBehaviour { get; set; }

        /// <summary>
        /// Stored as text in IntegratedPushButtonBehaviourTextBlob, in the same way as FwVersion.
        /// </summary>
        [DataMember]
        [TextBlob("IntegratedPushButtonBehaviourTextBlob")]
        public virtual IpbFunctionalSet IntegratedPushButtonBehaviour
        {
            // While the field is null, each read returns a separate new default set that is not
            // kept; changes made to it are only kept once the object is assigned back through the
            // setter.
            get => _ipbFunctionalSet ?? new IpbFunctionalSet();
            set => _ipbFunctionalSet = value;
        }

        /// <summary>
        /// Column that backs IntegratedPushButtonBehaviour; it has no DataMember, so only the
        /// database sees it.
        /// </summary>
        public string IntegratedPushButtonBehaviourTextBlob { get; set; }
        [DataMember]
        public virtual byte DaliParamSystemFailureLevel { get; set; }
        [DataMember]
        public virtual byte DaliParamPowerOnLevel { get; set; }
        [DataMember]
        public virtual bool GroupingEnabled { get; set; }
        [DataMember]
        public virtual string Group1Name { get; set; }
        [DataMember]
        public virtual string Group2Name { get; set; }
        [DataMember]
        public virtual string Group3Name { get; set; }
        [DataMember]
        public virtual string Group4Name { get; set; }
        /// <summary>
        /// Stored as text in HclCurve1TextBlob; while the field is null the getter returns a new
        /// HclCurve that is not kept.
        /// </summary>
        [DataMember]
        [TextBlob("HclCurve1TextBlob")]
        public virtual HclCurve HclCurve1
        {
            get => _hclCurve1 ?? new HclCurve();
            set => _hclCurve1 = value;
        }

        public string HclCurve1TextBlob { get; set; }
        /// <summary>
        /// Stored as text in ScenesTextBlob; while the field is null the getter returns a new
        /// Scenes that is not kept.
        /// </summary>
        [DataMember]
        [TextBlob("ScenesTextBlob")]
        public virtual Scenes Scenes
        {
            get => _scenesList ?? new Scenes();
            set => _scenesList = value;
        }

        public string ScenesTextBlob { get; set; }
        [DataMember]
        public virtual bool SwarmEnable { get; set; }
        [DataMember]
        public virtual byte SwarmArea { get; set; }
        [DataMember]
        public virtual byte SwarmRoom { get; set; }
        [DataMember]
        public virtual byte SwarmZone { get; set; }
        [DataMember]
        public virtual uint SwarmTriggerZones { get; set; }
        [DataMember]
        public virtual SwarmCommands SwarmMdCmd { get; set; }
        [DataMember]
        public virtual SwarmCommands SwarmCentralOnCmd { get; set; }
        [DataMember]
        public virtual SwarmCommands SwarmCentralOffCmd { get; set; }
        [DataMember]
        public virtual bool SwarmRepeatMessage { get; set; }
        [DataMember]
        public virtual bool SwarmRtcSync { get; set; }

        /// <summary>
        /// Leaves every property at its default, with Id 0, so the database and the serializers can
        /// create an empty instance and then fill it.
        /// </summary>
        public Configuration()
        {
        }

        /// <summary>
        /// Uses the SingleOffice profile when the caller names none.
        /// </summary>
        public Configuration(ControllerTypes type, Version fwVersion) : this(ProfileType.SingleOffice, type,
            fwVersion)
        {
        }

        /// <summary>
        /// Type and FwVersion are set before SetProfile runs, so the profile code sees them;
        /// FwVersion here holds the normalized value, while SetProfile gets the fwVersion argument
        /// as passed.
        /// </summary>
        public Configuration(ProfileType profileType, ControllerTypes type, Version fwVersion)
        {
            Type = type;
            FwVersion = fwVersion;
            // Calls the SetProfile extension with the chosen profile type and the caller's
            // version.
            this.SetProfile(profileType, fwVersion);
        }

        /// <summary>
        /// Copy constructor; Id and Type are copied here because Apply leaves them alone. A null
        /// argument throws NullReferenceException on the first line.
        /// </summary>
        public Configuration(Configuration configuration)
        {
            Id = configuration.Id;
            Type = configuration.Type;
            // Every other setting comes over through Apply, so a property added to Apply is copied
            // by Clone as well.
            Apply(configuration);
        }

        /// <summary>
        /// Copies every setting from source except Id, Type and the text-blob string columns, so
        /// the target keeps its own database identity and controller type. A null source throws
        /// NullReferenceException.
        /// </summary>
        public void Apply(Configuration source)
        {
            Name = source.Name;
            Description = source.Description;
            FwVersion = source.FwVersion;
            DayLightRegulation = source.DayLightRegulation;
            DayLightRegulationGroup1 = source.DayLightRegulationGroup1;
            DayLightRegulationGroup2 = source.DayLightRegulationGroup2;
            DayLightRegulationGroup3 = source.DayLightRegulationGroup3;
            DayLightRegulationGroup4 = source.DayLightRegulationGroup4;
            LsAutomaticSwitchOff = source.LsAutomaticSwitchOff;
            LsAutomaticSwitchOn = source.LsAutomaticSwitchOn;
            DayLightRegulationOffsetGroup2 = source.DayLightRegulationOffsetGroup2;
            DayLightRegulationOffsetGroup3 = source.DayLightRegulationOffsetGroup3;
            DayLightRegulationOffsetGroup4 = source.DayLightRegulationOffsetGroup4;
            Tolerance = source.Tolerance;
            RegulationValue = source.RegulationValue;
            MotionDetection = source.MotionDetection;
            MdInhibitTime = source.MdInhibitTime;
            MdAutomaticSwitchOn = source.MdAutomaticSwitchOn;
            SwitchOffDelayTime = source.SwitchOffDelayTime;
            StandByLevelState = source.StandByLevelState;
            StandByLevel = source.StandByLevel;
            StandByLevelGroup1 = source.StandByLevelGroup1;
            StandByLevelGroup2 = source.StandByLevelGroup2;
            StandByLevelGroup3 = source.StandByLevelGroup3;
            StandByLevelGroup4 = source.StandByLevelGroup4;
            StandByTime = source.StandByTime;
            StateAfterPowerFailure = source.StateAfterPowerFailure;
            MaxLightLevel = source.MaxLightLevel;
            MaxLightLevelGroup1 = source.MaxLightLevelGroup1;
            MaxLightLevelGroup2 = source.MaxLightLevelGroup2;
            MaxLightLevelGroup3 = source.MaxLightLevelGroup3;
            MaxLightLevelGroup4 = source.MaxLightLevelGroup4;
            MinLightLevel = source.MinLightLevel;
            MinLightLevelGroup1 = source.MinLightLevelGroup1;
            MinLightLevelGroup2 = source.MinLightLevelGroup2;
            MinLightLevelGroup3 = source.MinLightLevelGroup3;
            MinLightLevelGroup4 = source.MinLightLevelGroup4;
            SwitchOnMode = source.SwitchOnMode;
            SwitchOnModeGroup1 = source.SwitchOnModeGroup1;
            SwitchOnModeGroup2 = source.SwitchOnModeGroup2;
            SwitchOnModeGroup3 = source.SwitchOnModeGroup3;
            SwitchOnModeGroup4 = source.SwitchOnModeGroup4;
            SwitchOnLevel = source.SwitchOnLevel;
            SwitchOnLevelGroup1 = source.SwitchOnLevelGroup1;
            SwitchOnLevelGroup2 = source.SwitchOnLevelGroup2;
            SwitchOnLevelGroup3 = source.SwitchOnLevelGroup3;
            SwitchOnLevelGroup4 = source.SwitchOnLevelGroup4;
            TwDetectionMode = source.TwDetectionMode;
            SwitchOnColorTemp = source.SwitchOnColorTemp;
            MaxTwLevel = source.MaxTwLevel;
            MinTwLevel = source.MinTwLevel;
            PhysMaxCtLevel = source.PhysMaxCtLevel;
            PhysMinCtLevel = source.PhysMinCtLevel;
            ErrorFilter = source.ErrorFilter;
            PushButtonBehaviour = source.PushButtonBehaviour;
            // Calls Clone on the source's set, so the target gets its own object; when the source
            // field is null, this clones the getter's new default.
            IntegratedPushButtonBehaviour = source.IntegratedPushButtonBehaviour.Clone();
            DaliParamSystemFailureLevel = source.DaliParamSystemFailureLevel;
            DaliParamPowerOnLevel = source.DaliParamPowerOnLevel;
            GroupingEnabled = source.GroupingEnabled;
            Group1Name = source.Group1Name;
            Group2Name = source.Group2Name;
            Group3Name = source.Group3Name;
            Group4Name = source.Group4Name;
            // Calls Clone on the curve, so the target gets its own object, as with the push-button
            // set above.
            HclCurve1 = source.HclCurve1.Clone();
            // Unlike the two cloned objects above, Scenes is passed by reference, so both
            // configurations share one Scenes object whenever the source field is set.
            Scenes = source.Scenes;
            SwarmEnable = source.SwarmEnable;
            SwarmArea = source.SwarmArea;
            SwarmRoom = source.SwarmRoom;
            SwarmZone = source.SwarmZone;
            SwarmTriggerZones = source.SwarmTriggerZones;
            SwarmMdCmd = source.SwarmMdCmd;
            SwarmCentralOnCmd = source.SwarmCentralOnCmd;
            SwarmCentralOffCmd = source.SwarmCentralOffCmd;
            SwarmRepeatMessage = source.SwarmRepeatMessage;
            SwarmRtcSync = source.SwarmRtcSync;
        }

        /// <summary>
        /// Goes through the copy constructor, so the result has the same Id and Type and is of type
        /// Configuration unless an override returns something else.
        /// </summary>
        public virtual Configuration Clone()
        {
            return new Configuration(this);
        }

        /// <summary>
        /// Compares Id, Type and each settings property; FwVersion and the text-blob string columns
        /// are not compared, so two configurations that differ only in firmware version are equal.
        /// </summary>
        public bool Equals(Configuration other)
        {
            // The overloaded == goes through the static object.Equals, which returns false for one
            // null operand before it calls any instance Equals, so this check does not recurse.
            if (other == null)
                return false;
            if (ReferenceEquals(this, other))
                return true;
            // Strings use ordinal equality, and two nulls count as equal. The push-button set and
            // the HCL curve use their own Equals, while Scenes uses ==.
            return Id == other.Id
                   && Type == other.Type
                   && string.Equals(Name, other.Name)
                   && string.Equals(Description, other.Description)
                   && DayLightRegulation == other.DayLightRegulation
                   && DayLightRegulationGroup1 == other.DayLightRegulationGroup1
                   && DayLightRegulationGroup2 == other.DayLightRegulationGroup2
                   && DayLightRegulationGroup3 == other.DayLightRegulationGroup3
                   && DayLightRegulationGroup4 == other.DayLightRegulationGroup4
                   && LsAutomaticSwitchOff == other.LsAutomaticSwitchOff
                   && LsAutomaticSwitchOn == other.LsAutomaticSwitchOn
                   && DayLightRegulationOffsetGroup2 == other.DayLightRegulationOffsetGroup2
                   && DayLightRegulationOffsetGroup3 == other.DayLightRegulationOffsetGroup3
                   && DayLightRegulationOffsetGroup4 == other.DayLightRegulationOffsetGroup4
                   && Tolerance == other.Tolerance
                   && RegulationValue == other.RegulationValue
                   && MotionDetection == other.MotionDetection
                   && MdInhibitTime == other.MdInhibitTime
                   && MdAutomaticSwitchOn == other.MdAutomaticSwitchOn
                   && SwitchOffDelayTime == other.SwitchOffDelayTime
                   && StandByLevelState == other.StandByLevelState
                   && StandByLevel == other.StandByLevel
                   && StandByLevelGroup1 == other.StandByLevelGroup1
                   && StandByLevelGroup2 == other.StandByLevelGroup2
                   && StandByLevelGroup3 == other.StandByLevelGroup3
                   && StandByLevelGroup4 == other.StandByLevelGroup4
                   && StandByTime == other.StandByTime
                   && StateAfterPowerFailure == other.StateAfterPowerFailure
                   && MaxLightLevel == other.MaxLightLevel
                   && MaxLightLevelGroup1 == other.MaxLightLevelGroup1
                   && MaxLightLevelGroup2 == other.MaxLightLevelGroup2
                   && MaxLightLevelGroup3 == other.MaxLightLevelGroup3
                   && MaxLightLevelGroup4 == other.MaxLightLevelGroup4
                   && MinLightLevel == other.MinLightLevel
                   && MinLightLevelGroup1 == other.MinLightLevelGroup1
                   && MinLightLevelGroup2 == other.MinLightLevelGroup2
                   && MinLightLevelGroup3 == other.MinLightLevelGroup3
                   && MinLightLevelGroup4 == other.MinLightLevelGroup4
                   && SwitchOnMode == other.SwitchOnMode
                   && SwitchOnModeGroup1 == other.SwitchOnModeGroup1
                   && SwitchOnModeGroup2 == other.SwitchOnModeGroup2
                   && SwitchOnModeGroup3 == other.SwitchOnModeGroup3
                   && SwitchOnModeGroup4 == other.SwitchOnModeGroup4
                   && SwitchOnLevel == other.SwitchOnLevel
                   && SwitchOnLevelGroup1 == other.SwitchOnLevelGroup1
                   && SwitchOnLevelGroup2 == other.SwitchOnLevelGroup2
                   && SwitchOnLevelGroup3 == other.SwitchOnLevelGroup3
                   && SwitchOnLevelGroup4 == other.SwitchOnLevelGroup4
                   && TwDetectionMode == other.TwDetectionMode
                   && SwitchOnColorTemp == other.SwitchOnColorTemp
                   && MaxTwLevel == other.MaxTwLevel
                   && MinTwLevel == other.MinTwLevel
                   && PhysMaxCtLevel == other.PhysMaxCtLevel
                   && PhysMinCtLevel == other.PhysMinCtLevel
                   && ErrorFilter == other.ErrorFilter
                   && PushButtonBehaviour == other.PushButtonBehaviour
                   && IntegratedPushButtonBehaviour.Equals(other.IntegratedPushButtonBehaviour)
                   && DaliParamSystemFailureLevel == other.DaliParamSystemFailureLevel
                   && DaliParamPowerOnLevel == other.DaliParamPowerOnLevel
                   && GroupingEnabled == other.GroupingEnabled
                   && Group1Name == other.Group1Name
                   && Group2Name == other.Group2Name
                   && Group3Name == other.Group3Name
                   && Group4Name == other.Group4Name
                   && HclCurve1.Equals(other.HclCurve1)
                   && Scenes == other.Scenes
                   && SwarmEnable == other.SwarmEnable
                   && SwarmArea == other.SwarmArea
                   && SwarmRoom == other.SwarmRoom
                   && SwarmZone == other.SwarmZone
                   && SwarmTriggerZones == other.SwarmTriggerZones
                   && SwarmMdCmd == other.SwarmMdCmd
                   && SwarmCentralOnCmd == other.SwarmCentralOnCmd
                   && SwarmCentralOffCmd == other.SwarmCentralOffCmd
                   && SwarmRepeatMessage == other.SwarmRepeatMessage
                   && SwarmRtcSync == other.SwarmRtcSync;
        }

        /// <summary>
        /// Handles comparisons typed as object, as in collections, by passing any Configuration on
        /// to the typed Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            // The pattern match gives false for any other type, so a non-Configuration never
            // equals this object.
            return obj is Configuration config && Equals(config);
        }

        /// <summary>
        /// Hashes the same properties that Equals compares, and leaves out FwVersion too, so
        /// objects that are equal get the same hash. Every one of those properties is settable, so
        /// the hash changes when any of them changes, and a configuration changed while it is a key
        /// in a hash set or dictionary can no longer be found there.
        /// </summary>
        public override int GetHashCode()
        {
            // The repeated multiply by 397 overflows int; unchecked lets it wrap around instead of
            // throwing in a checked build.
            unchecked
            {
                // Each step multiplies by 397 and then XORs in the next value. For example, Id 1
                // and a Type of value 2 give (1 * 397) ^ 2 = 399.
                var hashCode = Id;
                hashCode = (hashCode * 397) ^ (int) Type;
                // A null string adds 0, which matches Equals treating two null names as equal.
                hashCode = (hashCode * 397) ^ (Name?.GetHashCode() ?? 0);
                hashCode = (hashCode * 397) ^ (Description?.GetHashCode() ?? 0);
                hashCode = (hashCode * 397) ^ DayLightRegulation.GetHashCode();
                hashCode = (hashCode * 397) ^ DayLightRegulationGroup1.GetHashCode();
                hashCode = (hashCode * 397) ^ DayLightRegulationGroup2.GetHashCode();
                hashCode = (hashCode * 397) ^ DayLightRegulationGroup3.GetHashCode();
                hashCode = (hashCode * 397) ^ DayLightRegulationGroup4.GetHashCode();
                hashCode = (hashCode * 397) ^ LsAutomaticSwitchOff.GetHashCode();
                hashCode = (hashCode * 397) ^ LsAutomaticSwitchOn.GetHashCode();
                hashCode = (hashCode * 397) ^ DayLightRegulationOffsetGroup2.GetHashCode();
                hashCode = (hashCode * 397) ^ DayLightRegulationOffsetGroup3.GetHashCode();
                hashCode = (hashCode * 397) ^ DayLightRegulationOffsetGroup4.GetHashCode();
                hashCode = (hashCode * 397) ^ Tolerance.GetHashCode();
                hashCode = (hashCode * 397) ^ RegulationValue.GetHashCode();
                hashCode = (hashCode * 397) ^ MotionDetection.GetHashCode();
                hashCode = (hashCode * 397) ^ MdInhibitTime.GetHashCode();
                hashCode = (hashCode * 397) ^ MdAutomaticSwitchOn.GetHashCode();
                hashCode = (hashCode * 397) ^ SwitchOffDelayTime.GetHashCode();
                hashCode = (hashCode * 397) ^ StandByLevelState.GetHashCode();
                hashCode = (hashCode * 397) ^ StandByLevel.GetHashCode();
                hashCode = (hashCode * 397) ^ StandByLevelGroup1.GetHashCode();
                hashCode = (hashCode * 397) ^ StandByLevelGroup2.GetHashCode();
                hashCode = (hashCode * 397) ^ StandByLevelGroup3.GetHashCode();
                hashCode = (hashCode * 397) ^ StandByLevelGroup4.GetHashCode();
                hashCode = (hashCode * 397) ^ StandByTime.GetHashCode();
                hashCode = (hashCode * 397) ^ StateAfterPowerFailure.GetHashCode();
                hashCode = (hashCode * 397) ^ MaxLightLevel.GetHashCode();
                hashCode = (hashCode * 397) ^ MaxLightLevelGroup1.GetHashCode();
                hashCode = (hashCode * 397) ^ MaxLightLevelGroup2.GetHashCode();
                hashCode = (hashCode * 397) ^ MaxLightLevelGroup3.GetHashCode();
                hashCode = (hashCode * 397) ^ MaxLightLevelGroup4.GetHashCode();
                hashCode = (hashCode * 397) ^ MinLightLevel.GetHashCode();
                hashCode = (hashCode * 397) ^ MinLightLevelGroup1.GetHashCode();
                hashCode = (hashCode * 397) ^ MinLightLevelGroup2.GetHashCode();
                hashCode = (hashCode * 397) ^ MinLightLevelGroup3.GetHashCode();
                hashCode = (hashCode * 397) ^ MinLightLevelGroup4.GetHashCode();
                hashCode = (hashCode * 397) ^ SwitchOnMode.GetHashCode();
                hashCode = (hashCode * 397) ^ SwitchOnModeGroup1.GetHashCode();
                hashCode = (hashCode * 397) ^ SwitchOnModeGroup2.GetHashCode();
                hashCode = (hashCode * 397) ^ SwitchOnModeGroup3.GetHashCode();
                hashCode = (hashCode * 397) ^ SwitchOnModeGroup4.GetHashCode();
                hashCode = (hashCode * 397) ^ SwitchOnLevel.GetHashCode();
                hashCode = (hashCode * 397) ^ SwitchOnLevelGroup1.GetHashCode();
                hashCode = (hashCode * 397) ^ SwitchOnLevelGroup2.GetHashCode();
                hashCode = (hashCode * 397) ^ SwitchOnLevelGroup3.GetHashCode();
                hashCode = (hashCode * 397) ^ SwitchOnLevelGroup4.GetHashCode();
                // Enums are mixed in either through an int cast or through GetHashCode; both are
                // fixed for a given value, so the result matches Equals.
                hashCode = (hashCode * 397) ^ (int) TwDetectionMode;
                hashCode = (hashCode * 397) ^ SwitchOnColorTemp.GetHashCode();
                hashCode = (hashCode * 397) ^ MaxTwLevel.GetHashCode();
                hashCode = (hashCode * 397) ^ MinTwLevel.GetHashCode();
                hashCode = (hashCode * 397) ^ PhysMaxCtLevel.GetHashCode();
                hashCode = (hashCode * 397) ^ PhysMinCtLevel.GetHashCode();
                hashCode = (hashCode * 397) ^ ErrorFilter.GetHashCode();
                hashCode = (hashCode * 397) ^ (int) PushButtonBehaviour;
                hashCode = (hashCode * 397) ^ IntegratedPushButtonBehaviour.GetHashCode();
                hashCode = (hashCode * 397) ^ DaliParamSystemFailureLevel.GetHashCode();
                hashCode = (hashCode * 397) ^ DaliParamPowerOnLevel.GetHashCode();
                hashCode = (hashCode * 397) ^ GroupingEnabled.GetHashCode();
                hashCode = (hashCode * 397) ^ (Group1Name?.GetHashCode() ?? 0);
                hashCode = (hashCode * 397) ^ (Group2Name?.GetHashCode() ?? 0);
                hashCode = (hashCode * 397) ^ (Group3Name?.GetHashCode() ?? 0);
                hashCode = (hashCode * 397) ^ (Group4Name?.GetHashCode() ?? 0);
                // Relies on the hash of the curve, and of Scenes below, agreeing with how those
                // objects are compared in Equals.
                hashCode = (hashCode * 397) ^ HclCurve1.GetHashCode();
                hashCode = (hashCode * 397) ^ Scenes.GetHashCode();
                hashCode = (hashCode * 397) ^ SwarmEnable.GetHashCode();
                hashCode = (hashCode * 397) ^ SwarmArea.GetHashCode();
                hashCode = (hashCode * 397) ^ SwarmRoom.GetHashCode();
                hashCode = (hashCode * 397) ^ SwarmZone.GetHashCode();
                hashCode = (hashCode * 397) ^ SwarmTriggerZones.GetHashCode();
                hashCode = (hashCode * 397) ^ SwarmMdCmd.GetHashCode();
                hashCode = (hashCode * 397) ^ SwarmCentralOnCmd.GetHashCode();
                hashCode = (hashCode * 397) ^ SwarmCentralOffCmd.GetHashCode();
                hashCode = (hashCode * 397) ^ SwarmRepeatMessage.GetHashCode();
                hashCode = (hashCode * 397) ^ SwarmRtcSync.GetHashCode();
                return hashCode;
            }
        }

        /// <summary>
        /// Uses the static object.Equals, so two nulls compare equal, one null compares unequal,
        /// and otherwise the call ends in the typed Equals.
        /// </summary>
        public static bool operator ==(Configuration left, Configuration right)
        {
            return Equals(left, right);
        }

        /// <summary>
        /// Always the opposite of ==, so the two operators cannot disagree.
        /// </summary>
        public static bool operator !=(Configuration left, Configuration right)
        {
            return !Equals(left, right);
        }
    }
}
