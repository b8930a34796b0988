/*
 * Exposes the Configuration settings on top of two objects built from an IParameterFactory. Name
 * and Description read and write an info object, and every one of the other 20 settings reads and
 * writes a parameters object. Because every override forwards to these objects, SetProfile and
 * Apply write into them unchanged. Clone duplicates both objects instead of copying values. Equals
 * and GetHashCode combine the two objects with Type, leaving Id out. Both objects are marked to
 * stay out of SQLite and JSON.
 */
using System;
using Newtonsoft.Json;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Configuration;
using SQLite;

namespace Syrovio.Xamarin.Core.ControllerCommunication.Controller.Configuration
{
    public class ConfigurationParametersProxy : Configuration
    {
        /// <summary>
        /// Both objects must exist before SetProfile runs, because every overriding setter
        /// dereferences them. The chained private constructor only sets Type, and the base
        /// parameterless constructor is empty, so no setter runs while they are null. SetProfile
        /// then writes Name and Description through Info.
        /// </summary>
        public ConfigurationParametersProxy(IParameterFactory parameterFactory, ControllerType type)
            : this(type)
        {
            this.Info = new ConfigInfo(string.Empty, string.Empty, parameterFactory);
            this.ConfigParameters = new ConfigParameters(parameterFactory, type);

            this.SetProfile(ProfileType.SingleOffice);
        }

        /// <summary>
        /// Used by Clone, which supplies Info and ConfigParameters through an object initializer;
        /// until then both are null.
        /// </summary>
        private ConfigurationParametersProxy(ControllerType type)
        {
            this.Type = type;
        }

        [Ignore]
        [JsonIgnore]
        public ConfigInfo Info { get; private set; }
        /// <summary>
        /// Reads and writes the value held in Info, so the base auto-property storage is not used.
        /// </summary>
        public override string Name
        {
            get => this.Info.Name.Value;
            set => this.Info.Name.Value = value;
        }

        public override string Description
        {
            get => this.Info.Description.Value;
            set => this.Info.Description.Value = value;
        }

        [Ignore]
        [JsonIgnore]
        public ConfigParameters ConfigParameters { get; private set; }
        /// <summary>
        /// From here on, each setting forwards to the parameter of the same name in
        /// ConfigParameters instead of base storage.
        /// </summary>
        public override bool DayLightRegulation
        {
            get => this.ConfigParameters.DayLightRegulation.Value;
            set => this.ConfigParameters.DayLightRegulation.Value = value;
        }

        public override BleParameters.Configuration.PushButtonBehaviours PushButtonBehaviour
        {
            get => this.ConfigParameters.PushButtonBehaviour.Value;
            set => this.ConfigParameters.PushButtonBehaviour.Value = value;
        }

        public override bool LsAutomaticSwitchOff
        {
            get => this.ConfigParameters.LsAutomaticSwitchOff.Value;
            set => this.ConfigParameters.LsAutomaticSwitchOff.Value = value;
        }

        public override bool LsAutomaticSwitchOn
        {
            get => this.ConfigParameters.LsAutomaticSwitchOn.Value;
            set => this.ConfigParameters.LsAutomaticSwitchOn.Value = value;
        }

        public override byte MaxLightLevel
        {
            get => this.ConfigParameters.MaxLightLevel.Value;
            set => this.ConfigParameters.MaxLightLevel.Value = value;
        }

        public override bool MdAutomaticSwitchOn
        {
            get => this.ConfigParameters.MdAutomaticSwitchOn.Value;
            set => this.ConfigParameters.MdAutomaticSwitchOn.Value = value;
        }

        public override byte MinLightLevel
        {
            get => this.ConfigParameters.MinLightLevel.Value;
            set => this.ConfigParameters.MinLightLevel.Value = value;
        }

        public override ushort MaxTwLevel
        {
            get => this.ConfigParameters.MaxTwLevel.Value;
            set => this.ConfigParameters.MaxTwLevel.Value = value;
        }

        public override BleParameters.Configuration.TwDetectionModes TwDetectionMode
        {
            get => this.ConfigParameters.TwDetectionMode.Value;
            set => this.ConfigParameters.TwDetectionMode.Value = value;
        }

        public override ushort MinTwLevel
        {
            get => this.ConfigParameters.MinTwLevel.Value;
            set => this.ConfigParameters.MinTwLevel.Value = value;
        }

        public override bool MotionDetection
        {
            get => this.ConfigParameters.MotionDetection.Value;
            set => this.ConfigParameters.MotionDetection.Value = value;
        }

        public override ushort RegulationValue
        {
            get => this.ConfigParameters.RegulationValue.Value;
            set => this.ConfigParameters.RegulationValue.Value = value;
        }

        public override byte StandByLevel
        {
            get => this.ConfigParameters.StandByLevel.Value;
            set => this.ConfigParameters.StandByLevel.Value = value;
        }

        public override bool StandByLevelState
        {
            get => this.ConfigParameters.StandByLevelState.Value;
            set => this.ConfigParameters.StandByLevelState.Value = value;
        }

        public override ushort StandByTime
        {
            get => this.ConfigParameters.StandByTime.Value;
            set => this.ConfigParameters.StandByTime.Value = value;
        }

        public override BleParameters.Configuration.StatesAfterFailure StateAfterPowerFailure
        {
            get => this.ConfigParameters.StateAfterPowerFailure.Value;
            set => this.ConfigParameters.StateAfterPowerFailure.Value = value;
        }

        public override byte SwitchOnLevel
        {
            get => this.ConfigParameters.SwitchOnLevel.Value;
            set => this.ConfigParameters.SwitchOnLevel.Value = value;
        }

        public override byte SwitchOnMode
        {
            get => this.ConfigParameters.SwitchOnMode.Value;
            set => this.ConfigParameters.SwitchOnMode.Value = value;
        }

        public override ushort SwitchOffDelayTime
        {
            get => this.ConfigParameters.SwitchOffDelayTime.Value;
            set => this.ConfigParameters.SwitchOffDelayTime.Value = value;
        }

        public override byte Tolerance
        {
            get => this.ConfigParameters.Tolerance.Value;
            set => this.ConfigParameters.Tolerance.Value = value;
        }

        /// <summary>
        /// Building through the private constructor needs no factory and does not rerun SetProfile.
        /// The clone reads and writes the objects returned by the two Clone calls. Unlike the base
        /// Clone, Id is not carried over and stays 0.
        /// </summary>
        public override Configuration Clone()
        {
            return new ConfigurationParametersProxy(this.Type) { ConfigParameters = this.ConfigParameters.Clone(), Info = this.Info.Clone() };
        }

        /// <summary>
        /// Only another proxy can be equal, so a plain Configuration gives false even with
        /// identical settings, and Id is not compared. The base Equals(Configuration) is not
        /// overridden, so a call typed to Configuration still compares Id and the forwarded values.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as ConfigurationParametersProxy;

            return other != null &&
                (this.ConfigParameters.Equals(other.ConfigParameters) && this.Info.Equals(other.Info) && this.Type == other.Type);
        }

        /// <summary>
        /// https://stackoverflow.com/a/1988341
        /// </summary>
        public override int GetHashCode()
            => (((int)this.Type * 397) ^ (this.Info?.GetHashCode() ?? 0)) * 397 ^ (this.ConfigParameters?.GetHashCode() ?? 0);        
    }
}
