/*
 * Holds one controller lighting configuration as a plain settings record that can be stored in
 * SQLite, serialised through a data contract or JSON, copied and compared by value. The
 * constructors either leave everything at defaults, fill the settings from a profile through
 * SetProfile, or copy another instance through Apply. Apply moves every setting except Id and
 * Type. Equality and hashing cover Id, Type and every setting, so a copy made by the copy
 * constructor or by Clone compares equal to its source. The settings are virtual so that a
 * subclass can change where their values are kept.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using SQLite;

namespace Syrovio.Xamarin.Core.ControllerCommunication.Controller.Configuration
{
	/// <summary>
	/// The data contract serialises Type and the settings but not Id, so a deserialised instance
	/// carries Id 0.
	/// </summary>
	[DataContract(Name = "Configuration",
		Namespace = "http://schemas.lighting.example/2017/03/LUXeye")]
	public class Configuration : IEquatable<Configuration>
    {
        public Configuration()
        {
        }

        /// <summary>
        /// Shortcut that applies the SingleOffice profile for the given controller type.
        /// </summary>
        public Configuration(ControllerType type)
            : this(ProfileType.SingleOffice, type)
        {
        }

        public Configuration(ProfileType profileType, ControllerType type)
        {
            // Type must be set before SetProfile, because the profile reads it to choose the
            // push-button behaviour and, for Corridors, the stand-by time.
            this.Type = type;
            this.SetProfile(profileType);
        }

        public Configuration(Configuration configuration)
		{
            // Id and Type are copied here because Apply leaves both untouched; Apply supplies
            // every other setting.
            this.Id = configuration.Id;
            this.Type = configuration.Type;
			this.Apply(configuration);
		}

        /// <summary>
        /// Row key from SQLite auto-increment; it is kept out of both serialisers.
        /// </summary>
        [PrimaryKey]
        [AutoIncrement]
        [IgnoreDataMember]
        [JsonIgnore]
        public int Id { get; set; }

        [DataMember]
        public ControllerType Type { get; set; }

		/// <summary>
		/// Unique in SQLite, and SetProfile writes the profile's enum name here, so two stored
		/// configurations left on the same profile name collide.
		/// </summary>
		[DataMember]
		[Unique]
        public virtual string Name { get; set; }

		/// <summary>
		/// With EmitDefaultValue false, a null Description is left out of the serialised output.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
        public virtual string Description { get; set; }

		[DataMember]
        public virtual bool DayLightRegulation { get; set; }

		[DataMember]
        public virtual bool LsAutomaticSwitchOff { get; set; }

		[DataMember]
        public virtual bool LsAutomaticSwitchOn { get; set; }

		[DataMember]
        public virtual byte MaxLightLevel { get; set; }

		[DataMember]
        public virtual bool MdAutomaticSwitchOn { get; set; }

		[DataMember]
        public virtual byte MinLightLevel { get; set; }

		[DataMember]
        public virtual bool MotionDetection { get; set; }

		[DataMember]
        public virtual ushort RegulationValue { get; set; }

		[DataMember]
        public virtual byte StandByLevel { get; set; }

		[DataMember]
        public virtual bool StandByLevelState { get; set; }

		[DataMember]
        public virtual ushort StandByTime { get; set; }

		[DataMember]
        public virtual ControllerCommunication.BleParameters.Configuration.StatesAfterFailure StateAfterPowerFailure { get; set; }

		[DataMember]
        public virtual byte SwitchOnLevel { get; set; }

		[DataMember]
        public virtual byte SwitchOnMode { get; set; }

		[DataMember]
        public virtual ushort SwitchOffDelayTime { get; set; }

		[DataMember]
        public virtual byte Tolerance { get; set; }

		[DataMember]
        public virtual ControllerCommunication.BleParameters.Configuration.PushButtonBehaviours PushButtonBehaviour { get; set; }

		[DataMember]
        public virtual ushort MaxTwLevel { get; set; }

		[DataMember]
        public virtual ControllerCommunication.BleParameters.Configuration.TwDetectionModes TwDetectionMode { get; set; }

		[DataMember]
        public virtual ushort MinTwLevel { get; set; }

        /// <summary>
        /// Virtual so the proxy subclass can clone its backing parameter objects instead; this
        /// version copies Id, Type and every setting.
        /// </summary>
        public virtual Configuration Clone()
        {
            return new Configuration(this);
        }

        /// <summary>
        /// Copies the 22 settings from source but never Id or Type, so values can be loaded into an
        /// existing record without changing its row or controller kind. On a proxy each assignment
        /// goes through the overriding setter, and a null source fails on the first read.
        /// </summary>
        public void Apply(Configuration source)
        {
            this.Name = source.Name;
            this.Description = source.Description;
            this.DayLightRegulation = source.DayLightRegulation;
            this.LsAutomaticSwitchOn = source.LsAutomaticSwitchOn;
            this.LsAutomaticSwitchOff = source.LsAutomaticSwitchOff;
            this.MdAutomaticSwitchOn = source.MdAutomaticSwitchOn;
            this.MinLightLevel = source.MinLightLevel;
            this.MaxLightLevel = source.MaxLightLevel;
            this.MotionDetection = source.MotionDetection;
            this.RegulationValue = source.RegulationValue;
            this.Tolerance = source.Tolerance;
            this.StandByTime = source.StandByTime;
            this.StandByLevel = source.StandByLevel;
            this.StandByLevelState = source.StandByLevelState;
            this.SwitchOnMode = source.SwitchOnMode;
            this.SwitchOnLevel = source.SwitchOnLevel;
            this.SwitchOffDelayTime = source.SwitchOffDelayTime;
            this.PushButtonBehaviour = source.PushButtonBehaviour;
            this.StateAfterPowerFailure = source.StateAfterPowerFailure;
            this.MaxTwLevel = source.MaxTwLevel;
            this.MinTwLevel = source.MinTwLevel;
            this.TwDetectionMode = source.TwDetectionMode;
        }

        public bool Equals(Configuration other)
        {
			// other == null goes through the overloaded operator, which ends in
			// object.Equals(other, null) and returns without calling back into this method.
			if (other == null) return false;

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Id is part of the comparison, so two records with identical settings but different
            // rows are not equal. A null Name or Description on either side is handled by
            // string.Equals.
            return this.Id == other.Id &&
                   this.Type == other.Type &&
                   string.Equals(this.Name, other.Name) &&
                   string.Equals(this.Description, other.Description) &&
                   this.DayLightRegulation == other.DayLightRegulation &&
                   this.LsAutomaticSwitchOff == other.LsAutomaticSwitchOff &&
                   this.LsAutomaticSwitchOn == other.LsAutomaticSwitchOn &&
                   this.MdAutomaticSwitchOn == other.MdAutomaticSwitchOn &&
                   this.MinLightLevel == other.MinLightLevel &&
                   this.MaxLightLevel == other.MaxLightLevel &&
                   this.MotionDetection == other.MotionDetection &&
                   this.RegulationValue == other.RegulationValue &&
                   this.StandByTime == other.StandByTime &&
                   this.StandByLevel == other.StandByLevel &&
                   this.StandByLevelState == other.StandByLevelState &&
                   this.StateAfterPowerFailure == other.StateAfterPowerFailure &&
                   this.Tolerance == other.Tolerance &&
                   this.SwitchOnMode == other.SwitchOnMode &&
                   this.SwitchOnLevel == other.SwitchOnLevel &&
                   this.SwitchOffDelayTime == other.SwitchOffDelayTime &&
                   this.PushButtonBehaviour == other.PushButtonBehaviour &&
                   this.MaxTwLevel == other.MaxTwLevel &&
                   this.MinTwLevel == other.MinTwLevel &&
                   this.TwDetectionMode == other.TwDetectionMode;
        }

        /// <summary>
        /// Any Configuration, subclass included, is compared field by field through
        /// Equals(Configuration); any other type gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            var a = obj as Configuration;

            return a != null && this.Equals(a);
        }

        /// <summary>
        /// https://stackoverflow.com/a/1988341
        /// </summary>
        public override int GetHashCode() 
        {
            // unchecked lets the multiplication wrap on overflow instead of throwing. Each step
            // multiplies by 397 and XORs in the next field, over the same fields Equals compares,
            // so equal records hash equally; a null Name or Description contributes 0. For
            // example, Id 1 gives 397 before Type is XORed in.
            unchecked { 
            int hash = this.Id;
            hash = (hash * 397) ^ (int)this.Type;
            hash = (hash * 397) ^ (this.Name?.GetHashCode() ?? 0);
            hash = (hash * 397) ^ (this.Description?.GetHashCode() ?? 0);
            hash = (hash * 397) ^ this.DayLightRegulation.GetHashCode();
            hash = (hash * 397) ^ this.LsAutomaticSwitchOff.GetHashCode();
            hash = (hash * 397) ^ this.LsAutomaticSwitchOn.GetHashCode();
            hash = (hash * 397) ^ this.MaxLightLevel.GetHashCode();
            hash = (hash * 397) ^ this.MdAutomaticSwitchOn.GetHashCode();
            hash = (hash * 397) ^ this.MinLightLevel.GetHashCode();
            hash = (hash * 397) ^ this.MotionDetection.GetHashCode();
            hash = (hash * 397) ^ this.RegulationValue.GetHashCode();
            hash = (hash * 397) ^ this.StandByLevel.GetHashCode();
            hash = (hash * 397) ^ this.StandByLevelState.GetHashCode();
            hash = (hash * 397) ^ this.StandByTime.GetHashCode();
            hash = (hash * 397) ^ this.StateAfterPowerFailure.GetHashCode();
            hash = (hash * 397) ^ this.SwitchOnLevel.GetHashCode();
            hash = (hash * 397) ^ this.SwitchOnMode.GetHashCode();
            hash = (hash * 397) ^ this.SwitchOffDelayTime.GetHashCode();
            hash = (hash * 397) ^ this.Tolerance.GetHashCode();
            hash = (hash * 397) ^ (int)this.PushButtonBehaviour;
            hash = (hash * 397) ^ this.MaxTwLevel.GetHashCode();
            hash = (hash * 397) ^ this.MinTwLevel.GetHashCode();
            hash = (hash * 397) ^ (int)this.TwDetectionMode;
            return hash;
            }
        }


        /// <summary>
        /// The static object.Equals returns true for two nulls or the same reference and false when
        /// only one side is null. Otherwise it calls the virtual Equals(object) of left, so a proxy
        /// on the left uses its own comparison.
        /// </summary>
        public static bool operator == (Configuration left, Configuration right)
        {
            return Equals(left, right);
        }

        public static bool operator != (Configuration left, Configuration right)
        {
            return !Equals(left, right);
        }
    }
}
