using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Configuration;
using Syrovio.Xamarin.Core.ControllerCommunication.Controllers;

namespace Syrovio.Xamarin.Core.ControllerCommunication.Controller.Configuration
{
    public class ConfigParameters
    {
        public ConfigParameters(IParameterFactory parameterFactory, ControllerType type)
        {
            Type = type;
            ParameterFactory = parameterFactory;

            DayLightRegulation = ParameterFactory.CreateParameter<bool>(ConfigurationParameterPropertyIdExtendedPropertyIds.DayLightRegulation, true);
            RegulationValue =
                ParameterFactory.CreateParameter<ushort>(ConfigurationParameterPropertyIdExtendedPropertyIds.RegulationValue, 0);
            LsAutomaticSwitchOff =
                ParameterFactory.CreateParameter<bool>(ConfigurationParameterPropertyIds.LsAutomaticSwitchOff, true);
            LsAutomaticSwitchOn =
                ParameterFactory.CreateParameter<bool>(ConfigurationParameterPropertyIds.LsAutomaticSwitchOn, false);
            MotionDetection =
                ParameterFactory.CreateParameter<bool>(ConfigurationParameterPropertyIdExtendedPropertyIds.MotionDetection, true);
            SwitchOffDelayTime =
                ParameterFactory.CreateParameter<ushort>(ConfigurationParameterPropertyIdExtendedPropertyIds.SwitchOffDelayTime, 0);
            MdAutomaticSwitchOn =
                ParameterFactory.CreateParameter<bool>(ConfigurationParameterPropertyIds.MdAutomaticSwitchOn, true);
            StandByLevelState =
                ParameterFactory.CreateParameter<bool>(ConfigurationParameterPropertyIds.StandByLevelState, true);
            StandByLevel =
                ParameterFactory.CreateParameter<byte>(ConfigurationParameterPropertyIds.StandByLevel, 30);
            StandByTime =
                ParameterFactory.CreateParameter<ushort>(ConfigurationParameterPropertyIds.StandByTime, 300);
            StateAfterPowerFailure =
                ParameterFactory.CreateParameter<StatesAfterFailure>(ConfigurationParameterPropertyIds.StateAfterPowerFailure,
                    StatesAfterFailure.On);
            PushButtonBehaviour =
                ParameterFactory.CreateParameter<PushButtonBehaviours>(ConfigurationParameterPropertyIds.PushButtonBehaviour,
                    PushButtonBehaviours.OnOff);
            MaxLightLevel = ParameterFactory.CreateParameter<byte>(ConfigurationParameterPropertyIds.MaxLightLevel);
            MinLightLevel = ParameterFactory.CreateParameter<byte>(ConfigurationParameterPropertyIds.MinLightLevel);
            SwitchOnMode =
                ParameterFactory.CreateParameter<byte>(ConfigurationParameterPropertyIds.SwitchOnMode);
            SwitchOnLevel = ParameterFactory.CreateParameter<byte>(ConfigurationParameterPropertyIds.SwitchOnLevel);
            Tolerance = ParameterFactory.CreateParameter<byte>(ConfigurationParameterPropertyIds.Tolerance);
            MaxTwLevel = ParameterFactory.CreateParameter<ushort>(ConfigurationParameterPropertyIds.MaxTwLevel);
            MinTwLevel = ParameterFactory.CreateParameter<ushort>(ConfigurationParameterPropertyIds.MinTwLevel);
            TwDetectionMode =
                ParameterFactory.CreateParameter<TwDetectionModes>(ConfigurationParameterPropertyIds.TwDetectionMode, TwDetectionModes.Automatic);
        }

        private IParameterFactory ParameterFactory { get; }

        private ControllerType Type { get; }

        /// <summary>
        /// Relevant for Switch & DALI
        /// True => Regulation is ON
        /// False => Regulation is OFF
        /// </summary>
        [Esmd, Esms]
        public PcsParameter<bool> DayLightRegulation { get; }

        /// <summary>
        /// The regulation value in LUX for LUX regulation.
        /// </summary>
        [Esms, Esmd]
        public PcsParameter<ushort> RegulationValue { get; }

        /// <summary>
        /// Automatically switching off DALI if daylight is sufficient available.
        /// Hint: Applicable for: DALI only
        /// </summary>
        [Esmd]
        public PcsParameter<bool> LsAutomaticSwitchOff { get; }

        /// <summary>
        /// Automatically switching on DALI if daylight is lower than a value you have defined in the LS-Threshold parameter.
        /// Hint: Applicable for: DALI only
        /// </summary>
        [Esmd]
        public PcsParameter<bool> LsAutomaticSwitchOn { get; }

        /// <summary>
        /// True => Motion Detection is ON
        /// False => Motion Detection is OFF
        /// </summary>
        [Esmd, Esms]
        public PcsParameter<bool> MotionDetection { get; }

        /// <summary>
        /// Delay time in mSec, after no motion is detected, until the light is switched off
        /// </summary>
        [Esms, Esmd]
        public PcsParameter<ushort> SwitchOffDelayTime { get; }

        /// <summary>
        /// Turns Automatically the light on depending on movement
        /// </summary>
        [Esmd, Esms]
        public PcsParameter<bool> MdAutomaticSwitchOn { get; }

        /// <summary>
        /// True => Standby Level is ON
        /// False => Standby Level is OFF
        /// </summary>
        [Esms, Esmd]
        public PcsParameter<bool> StandByLevelState { get; }

        /// <summary>
        /// Standby Level in percent
        /// </summary>
        [Esmd]
        public PcsParameter<byte> StandByLevel { get; }

        /// <summary>
        /// Standby Time in sec (delay on => off)
        /// </summary>
        [Esms, Esmd]
        public PcsParameter<ushort> StandByTime { get; }

        /// <summary>
        /// Defines the state after power failure
        /// </summary>
        [Esmd, Esms]
        public PcsParameter<StatesAfterFailure> StateAfterPowerFailure
        {
            get;
        }

        /// <summary>
        /// Configures buttons defined behaviour
        /// </summary>
        [Esmd, Esms]
        public PcsParameter<PushButtonBehaviours> PushButtonBehaviour { get; }

        /// <summary>
        /// Maximum light level
        /// </summary>
        [Esmd]
        public PcsParameter<byte> MaxLightLevel { get; }

        /// <summary>
        /// Minimum light level
        /// </summary>
        [Esmd]
        public PcsParameter<byte> MinLightLevel { get; }

        /// <summary>
        /// Defines if on behaviour depends on the motion detection or the external occupancy sensors
        /// </summary>
        [Esmd]
        public PcsParameter<TwDetectionModes> TwDetectionMode { get; }

        /// <summary>
        /// Maximum tunable white level
        /// </summary>
        [Esmd]
        public PcsParameter<ushort> MaxTwLevel { get; }

        /// <summary>
        /// Minimum tunable white level
        /// </summary>
        [Esmd]
        public PcsParameter<ushort> MinTwLevel { get; }

        /// <summary>
        /// Last On mode  
        /// Remembers last switch on mode before shut down
        /// </summary>
        [Esms, Esmd]
        public PcsParameter<byte> SwitchOnMode { get; }

        /// <summary>
        /// Contains the switch on level corresponding to the last on mode before shutdown of the device
        /// </summary>
        [Esms, Esmd]
        public PcsParameter<byte> SwitchOnLevel { get; }

        /// <summary>
        /// Tolerance
        /// </summary>
        [Esms, Esmd]
        public PcsParameter<byte> Tolerance { get; }

        public ConfigParameters Clone()
        {
            var newConfig = new ConfigParameters(ParameterFactory, Type);

            var myParams = GetPcsParameterList(true);
            var otherParams = newConfig.GetPcsParameterList(true);

            foreach (var param in myParams)
            {
                otherParams[param.Key].Data = param.Value.Data.ToArray();
            }

            return newConfig;
        }

        public override bool Equals(object obj)
        {
            var config = obj as ConfigParameters;
            if(config != null)
            {
                return Equals(config);
            }
            else
            {
                return false;
            }
        }

        public override int GetHashCode()
        {
            var hashCode = (int)Type;
            hashCode = (hashCode * 397) ^ (DayLightRegulation?.GetHashCode() ?? 0);
            hashCode = (hashCode * 397) ^ (RegulationValue?.GetHashCode() ?? 0);
            hashCode = (hashCode * 397) ^ (Tolerance?.GetHashCode() ?? 0);
            hashCode = (hashCode * 397) ^ (LsAutomaticSwitchOff?.GetHashCode() ?? 0);
            hashCode = (hashCode * 397) ^ (LsAutomaticSwitchOn?.GetHashCode() ?? 0);
            hashCode = (hashCode * 397) ^ (MotionDetection?.GetHashCode() ?? 0);
            hashCode = (hashCode * 397) ^ (SwitchOffDelayTime?.GetHashCode() ?? 0);
            hashCode = (hashCode * 397) ^ (MdAutomaticSwitchOn?.GetHashCode() ?? 0);
            hashCode = (hashCode * 397) ^ (StandByLevelState?.GetHashCode() ?? 0);
            hashCode = (hashCode * 397) ^ (StandByLevel?.GetHashCode() ?? 0);
            hashCode = (hashCode * 397) ^ (StandByTime?.GetHashCode() ?? 0);
            hashCode = (hashCode * 397) ^ (StateAfterPowerFailure?.GetHashCode() ?? 0);
            hashCode = (hashCode * 397) ^ (PushButtonBehaviour?.GetHashCode() ?? 0);
            hashCode = (hashCode * 397) ^ (MaxLightLevel?.GetHashCode() ?? 0);
            hashCode = (hashCode * 397) ^ (MinLightLevel?.GetHashCode() ?? 0);
            hashCode = (hashCode * 397) ^ (SwitchOnLevel?.GetHashCode() ?? 0);

            return hashCode;
        }

        private bool Equals(ConfigParameters other)
        {
            if (Type != other.Type) return false;

            var myParams = GetPcsParameterList();
            var otherParams = other.GetPcsParameterList();

            foreach (var param in myParams)
            {
                if (!otherParams[param.Key].Equals(param.Value))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Returns a dictionary of all parameters of the config
        /// key => name of the parameter
        /// value => instance of the parameter
        /// </summary>
        /// <param name="ignoreControllerType">Defines if the parameters should be filtered by controller type</param>
        /// <returns></returns>
        public Dictionary<string, PcsParameter> GetPcsParameterList(bool ignoreControllerType = false)
        {
            var returnDictionary = new Dictionary<string, PcsParameter>();

            foreach (var prop in GetType().GetProperties())
            {
                if (typeof(PcsParameter).IsAssignableFrom(prop.PropertyType))
                {
                    var isDaliParam = false;
                    var isSwitchParam = false;

                    var doTypeFiltering =
                        !ignoreControllerType && Type != ControllerType.Invalid;

                    if (doTypeFiltering)
                    {
                        isDaliParam = prop.GetCustomAttribute<EsmdAttribute>() != null;
                        isSwitchParam = prop.GetCustomAttribute<EsmsAttribute>() != null;
                    }

                    if (!doTypeFiltering
                        || ((Type == ControllerType.Dali && isDaliParam)
                        || (Type == ControllerType.DaliBt && isDaliParam)
                        || (Type == ControllerType.DaliEcoBt && isDaliParam)
                        || (Type == ControllerType.Switch && isSwitchParam))
                        ) {
                        returnDictionary.Add(prop.Name, prop.GetValue(this) as PcsParameter);
                    }
                }
            }

            return returnDictionary;
        }
    }
}
