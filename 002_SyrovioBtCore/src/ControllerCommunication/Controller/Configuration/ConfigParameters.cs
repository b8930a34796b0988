using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Configuration;
using Syrovio.Bt.Core.Models;
using Syrovio.Bt.Core.Models.Enums;
using Syrovio.Bt.Core.Models.HCL;
using Syrovio.Bt.Core.Models.InputDevice;
using static Syrovio.Bt.Core.Utils.Constants;

namespace Syrovio.Bt.Core.ControllerCommunication.Controller.Configuration
{
	/// <summary>
	/// The controller architecture is built in order to have single parameters
	/// mapped the underlying value.
	/// For these, one can use the PcsParameters all around the code to manage
	/// the parameters.
	///
	/// Some parameters were added, which are so called 'fake-parameters'.
	/// They were not yet merged on upstream, and therefore are implemented as 
	/// own attribute.
	///
	/// Here is the list, and the Protocols for reference to activate the parameters in the controller
	/// human centric Lighting, BlueLux 2.0 und BlueLux 1.0 on Eco
	/// Temporary Suspend Time	            ->	None	
	/// Regulation	                        ->	Combined Slave Configuration | Byte 15: Mode Configuration 2     | Bit 1
	/// Motion Detection	                ->	Combined Slave Configuration | Byte 14: Mode Configuration 1     | Bit 3
	/// Motion Detection Inhibit Time	    ->	MD Configuration 2	         | Byte 00: MD Inhibit Time
	/// Motion Detection Switch On	        ->	Combined Slave Configuration | Byte 14: Mode Configuration 1     | Bit 2
	/// Switch-off delay time	            ->	Combined Slave Configuration | Byte 01 & Byte 02: Off time       |
	/// Standby light	                    ->	Light Configuration	         | Byte 09: Standby level Bit 15
	/// Standby light level	                ->	Light Configuration	         | Byte 09: Standby level Bit 0 - 7
	/// Standby light switch off delay time	->	Combined Slave Configuration | Byte 03 & Byte 04: Off Delay time
	/// State after power failure	        ->	Light Configuration	         | Byte 10: State after power failure continue mode
    /// Regulation Tolerance                ->  Combined Slave Configuration
    /// </summary>
    public class ConfigParameters
	{
		private IParameterFactory ParameterFactory { get; }
		private ControllerTypes Type { get; }

        // Attribute [Esmd] needed for reading of pcsparameter from the controller (ESMD line)
        
        [Esmd]
		[Esms]
		public PcsParameter<bool> DayLightRegulation { get; }

        [Esmd]
		public DayLightRegulationGroups DayLightRegulationGroups { get; }

        [Esmd]
		public PcsParameter<bool> LsAutomaticSwitchOff { get; }

		[Esmd]
		public PcsParameter<bool> LsAutomaticSwitchOn { get; }

		[Esmd]
		public DayLightRegulationOffsetGroups DayLightRegulationOffsetGroups { get; }

		[Esmd]
		[Esms]
		public PcsParameter<byte> Tolerance { get; }

		[Esmd]
		[Esms]
		public PcsParameter<ushort> RegulationValue { get; }

		[Esmd]
		[Esms]
		public PcsParameter<bool> MotionDetection { get; }

		[Esmd]
		[Esms]
		public PcsParameter<ushort> MdInhibitTime { get; }

		[Esmd]
		[Esms]
		public PcsParameter<bool> MdAutomaticSwitchOn { get; }

        [Esmd]
        [Esms]
        public PcsParameter<ushort> SwitchOffDelayTime { get; }

        [Esmd]
        [Esms]
        public PcsParameter<bool> StandByLevelState { get; }

        [Esmd]
        public PcsParameter<byte> StandByLevel { get; }

        [Esmd]
        public StandbyLevelGroups StandByLevelGroups { get; }

        [Esmd]
        [Esms]
        public PcsParameter<ushort> StandByTime { get; }

        [Esmd]
        [Esms]
        public PcsParameter<StatesAfterFailure> StateAfterPowerFailure { get; }

        [Esmd]
        public PcsParameter<byte> MaxLightLevel { get; }

        [Esmd]
        public MaxLightLevelGroups MaxLightLevelGroups { get; }

        [Esmd]
        public PcsParameter<byte> MinLightLevel { get; }

        [Esmd]
        public MinLightLevelGroups MinLightLevelGroups { get; }

        [Esmd]
        [Esms]
        public PcsParameter<byte> SwitchOnMode { get; }

        [Esmd]
        public SwitchOnModeGroups SwitchOnModeGroups { get; }

        [Esmd]
        [Esms]
        public PcsParameter<byte> SwitchOnLevel { get; }

        [Esmd]
        public SwitchOnLevelGroups SwitchOnLevelGroups { get; }

        [Esmd]
        public PcsParameter<TwDetectionModes> TwDetectionMode { get; }

        [Esmd]
        public PcsParameter<ushort> SwitchOnColorTemp { get; }

        [Esmd]
        public PcsParameter<ushort> MaxTwLevel { get; }

        [Esmd]
        public PcsParameter<ushort> MinTwLevel { get; }

        [Esmd]
        public PcsParameter<ushort> PhysMaxCtLevel { get; }

        [Esmd]
        public PcsParameter<ushort> PhysMinCtLevel { get; }

        [Esmd]
        public PcsParameter<byte> ErrorFilter { get; }

        [Esmd]
        [Esms]
        public PcsParameter<PushButtonBehaviours> PushButtonBehaviour { get; }

        [Esmd]
        public IpbFunctionalSet IntegratedPushButtonBehaviour { get; set; }

        [Esmd]
        public GearFailureLevel DaliParamSystemFailureLevel { get; set; }

        [Esmd]
        public GearPowerOnLevel DaliParamPowerOnLevel { get; set; }

        [Esmd]
        public bool GroupingEnabled { get; set; }

        [Esmd]
        public string Group1Name { get; set; }

        [Esmd]
        public string Group2Name { get; set; }

        [Esmd]
        public string Group3Name { get; set; }

        [Esmd]
        public string Group4Name { get; set; }

        [Esmd]
        public HclCurve HclCurve1 { get; set; }

        [Esmd]
        public Scenes Scenes { get; set; }

        [Esmd]
        public PcsParameter<bool> SwarmEnable { get; set; }

        [Esmd]
        public PcsParameter<byte> SwarmArea { get; set; }

        [Esmd]
        public PcsParameter<byte> SwarmRoom { get; set; }

        [Esmd]
        public PcsParameter<byte> SwarmZone { get; set; }

        [Esmd]
        public PcsParameter<uint> SwarmTriggerZones { get; set; }

        [Esmd]
        public PcsParameter<SwarmCommands> SwarmMdCmd { get; set; }

        [Esmd]
        public PcsParameter<SwarmCommands> SwarmCentralOnCmd { get; set; }

        [Esmd]
        public PcsParameter<SwarmCommands> SwarmCentralOffCmd { get; set; }

        [Esmd]
        public PcsParameter<bool> SwarmRepeatMessage { get; set; }

        [Esmd]
        public PcsParameter<bool> SwarmRtcSync { get; set; }


        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigParameters"/> class.
        /// </summary>
        /// <param name="parameterFactory">The factory to build the parameters</param>
        /// <param name="type">The ControllerType of the controller, this configuration belongs to</param>
        public ConfigParameters(IParameterFactory parameterFactory, ControllerTypes type)
		{
            Type = type;
			ParameterFactory = parameterFactory;

            DayLightRegulation = ParameterFactory.CreateParameter<bool>(ConfigurationParameterPropertyIdExtendedPropertyIds.DayLightRegulation, true);

            DayLightRegulationGroups = ParameterFactory.CreateDayLightRegulationGroups(DefaultConfigurationValues.DayLightRegulationGroups);

            LsAutomaticSwitchOff = ParameterFactory.CreateParameter<bool>(ConfigurationParameterPropertyIds.Bulk1, true);

            LsAutomaticSwitchOn = ParameterFactory.CreateParameter<bool>(ConfigurationParameterPropertyIds.LsAutomaticSwitchOn, false);

            DayLightRegulationOffsetGroups = ParameterFactory.CreateDayLightRegulationOffsetGroups(DefaultConfigurationValues.DayLightRegulationOffsetGroups);

            Tolerance = ParameterFactory.CreateParameter<byte>(ConfigurationParameterPropertyIds.Tolerance);

            RegulationValue = ParameterFactory.CreateParameter<ushort>(ConfigurationParameterPropertyIdExtendedPropertyIds.RegulationValue, 80);

            MotionDetection = ParameterFactory.CreateParameter<bool>(ConfigurationParameterPropertyIdExtendedPropertyIds.MotionDetection, true);

            MdInhibitTime = ParameterFactory.CreateParameter<ushort>(ConfigurationParameterPropertyIds.MotionDetectionInhibitTime, (ushort)30);

            MdAutomaticSwitchOn = ParameterFactory.CreateParameter<bool>(ConfigurationParameterPropertyIds.MdAutomaticSwitchOn, true);

            SwitchOffDelayTime = ParameterFactory.CreateParameter<ushort>(ConfigurationParameterPropertyIdExtendedPropertyIds.SwitchOffDelayTime, (ushort)900);

            StandByLevelState = ParameterFactory.CreateParameter<bool>(ConfigurationParameterPropertyIds.StandByLevelState, true);

            StandByLevel = ParameterFactory.CreateParameter<byte>(ConfigurationParameterPropertyIds.StandByLevel, (byte)30);

            StandByLevelGroups = ParameterFactory.CreateStandbyLevelGroups(DefaultConfigurationValues.StandByLevelGroups);

            StandByTime = ParameterFactory.CreateParameter<ushort>(ConfigurationParameterPropertyIds.Bulk2, (ushort)30);

            StateAfterPowerFailure = ParameterFactory.CreateParameter(ConfigurationParameterPropertyIds.StateAfterPowerFailure, StatesAfterFailure.On);

            MaxLightLevel = ParameterFactory.CreateParameter<byte>(ConfigurationParameterPropertyIds.MaxLightLevel);

            MaxLightLevelGroups = ParameterFactory.CreateMaxLightLevelGroups(DefaultConfigurationValues.MaxLightLevelGroups);

            MinLightLevel = ParameterFactory.CreateParameter<byte>(ConfigurationParameterPropertyIds.MinLightLevel);

            MinLightLevelGroups = ParameterFactory.CreateMinLightLevelGroups(DefaultConfigurationValues.MinLightLevelGroups);

            SwitchOnMode = ParameterFactory.CreateParameter<byte>(ConfigurationParameterPropertyIds.SwitchOnMode);

            SwitchOnModeGroups = ParameterFactory.CreateSwitchOnModeGroups(DefaultConfigurationValues.SwitchOnModeGroups);

            SwitchOnLevel = ParameterFactory.CreateParameter<byte>(ConfigurationParameterPropertyIds.SwitchOnLevel);

            SwitchOnLevelGroups = ParameterFactory.CreateSwitchOnLevelGroups(DefaultConfigurationValues.SwitchOnLevelGroups);

            TwDetectionMode = ParameterFactory.CreateParameter<TwDetectionModes>(ConfigurationParameterPropertyIds.TwDetectionMode, TwDetectionModes.Automatic);

            SwitchOnColorTemp = ParameterFactory.CreateParameter<ushort>(ConfigurationParameterPropertyIds.SwitchOnDefaultColorTemperature);

            MaxTwLevel = ParameterFactory.CreateParameter<ushort>(ConfigurationParameterPropertyIds.MaxTwLevel);

            MinTwLevel = ParameterFactory.CreateParameter<ushort>(ConfigurationParameterPropertyIds.MinTwLevel);

            PhysMaxCtLevel = ParameterFactory.CreateParameter<ushort>(ConfigurationParameterPropertyIds.PhysicalMaxTwLevel);

            PhysMinCtLevel = ParameterFactory.CreateParameter<ushort>(ConfigurationParameterPropertyIds.PhysicalMinTwLevel);

            ErrorFilter = ParameterFactory.CreateParameter<byte>(ConfigurationParameterPropertyIds.ErrorFilter);

            PushButtonBehaviour = ParameterFactory.CreateParameter<PushButtonBehaviours>(ConfigurationParameterPropertyIds.PushButtonBehaviour, PushButtonBehaviours.OnOffDimStartStopLr);

            IntegratedPushButtonBehaviour = new IpbFunctionalSet();

            DaliParamSystemFailureLevel = ParameterFactory.CreateGearFailureLevelParameter(254);

            DaliParamPowerOnLevel = ParameterFactory.CreateGearPowerOnLevelParameter(0);

            GroupingEnabled = false;

            Group1Name = "";
            Group2Name = "";
            Group3Name = "";
            Group4Name = "";

            HclCurve1 = new HclCurve();

            Scenes = new Scenes();

            SwarmEnable = ParameterFactory.CreateParameter<bool>(SwarmPropertyIds.ConfigurationBulk, false);
            SwarmArea = ParameterFactory.CreateParameter<byte>(SwarmPropertyIds.Area, 1);
            SwarmRoom = ParameterFactory.CreateParameter<byte>(SwarmPropertyIds.Room, 1);
            SwarmZone = ParameterFactory.CreateParameter<byte>(SwarmPropertyIds.Zone, 1);
            SwarmTriggerZones = ParameterFactory.CreateParameter<uint>(SwarmPropertyIds.TriggerZonesBitmask, 0xFFFFFFFF);
            SwarmMdCmd = ParameterFactory.CreateParameter<SwarmCommands>(SwarmPropertyIds.MotionDetectionCommand, SwarmCommands.MotionDetectionGroupCommand);
            SwarmCentralOnCmd = ParameterFactory.CreateParameter<SwarmCommands>(SwarmPropertyIds.CentralOnCommand, SwarmCommands.AbsoluteValueWithoutStateChange);
            SwarmCentralOffCmd = ParameterFactory.CreateParameter<SwarmCommands>(SwarmPropertyIds.CentralOffCommand, SwarmCommands.AbsoluteValueWithoutStateChange);
            SwarmRepeatMessage = ParameterFactory.CreateParameter<bool>(SwarmPropertyIds.RepeatMessage, true);
            SwarmRtcSync = ParameterFactory.CreateParameter<bool>(SwarmPropertyIds.RtcSync, true);

        }

        /// <summary>
        /// Takes all configs of type pcsparameter and clones them in a new instance of configparameters. Other types are copied manually
        /// </summary>
        /// <returns></returns>
        public ConfigParameters Clone()
		{
			var clonedConfig = new ConfigParameters(ParameterFactory, Type);

			// Clone pcsparameters
		    var originals = GetPcsParameterList(true);
		    var copys = clonedConfig.GetPcsParameterList(true);

		    foreach (var original in originals)
		    {
		        copys[original.Key].Data = original.Value.Data.ToArray();
		    }

            // Clone other parameters
		    clonedConfig.IntegratedPushButtonBehaviour = IntegratedPushButtonBehaviour.Clone();

            clonedConfig.GroupingEnabled = GroupingEnabled;
            clonedConfig.Group1Name = Group1Name;
            clonedConfig.Group2Name = Group2Name;
            clonedConfig.Group3Name = Group3Name;
            clonedConfig.Group4Name = Group4Name;


            clonedConfig.Scenes = new Scenes { ControllerSceneList = Scenes.ControllerSceneList.ToList() };
            clonedConfig.HclCurve1 = HclCurve1.Clone();

            return clonedConfig;
        }

		
		/// <summary>
		/// Determines whether the specified <see cref="object" />, is equal to this instance.
		/// </summary>
		/// <param name="obj">The <see cref="object" /> to compare with this instance.</param>
		/// <returns>
		///   <c>true</c> if the specified <see cref="object" /> is equal to this instance; otherwise, <c>false</c>.
		/// </returns>
		public override bool Equals(object obj)
		{
			var other = obj as ConfigParameters;
			return other != null && this.Equals(other);
		}


		/// <summary>
		/// Returns a hash code for this instance.
		/// </summary>
		/// <returns>
		/// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
		/// </returns>
		public override int GetHashCode()
		{
			unchecked
			{
				var hashCode = (int)Type;
				hashCode = (hashCode * 397) ^ (DayLightRegulation?.GetHashCode() ?? 0);
				hashCode = (hashCode * 397) ^ (DayLightRegulationGroups?.GetHashCode() ?? 0);
				hashCode = (hashCode * 397) ^ (LsAutomaticSwitchOff?.GetHashCode() ?? 0);
				hashCode = (hashCode * 397) ^ (LsAutomaticSwitchOn?.GetHashCode() ?? 0);
				hashCode = (hashCode * 397) ^ (DayLightRegulationOffsetGroups?.GetHashCode() ?? 0);
				hashCode = (hashCode * 397) ^ (Tolerance?.GetHashCode() ?? 0);
				hashCode = (hashCode * 397) ^ (RegulationValue?.GetHashCode() ?? 0);
				hashCode = (hashCode * 397) ^ (MotionDetection?.GetHashCode() ?? 0);
				hashCode = (hashCode * 397) ^ (MdInhibitTime?.GetHashCode() ?? 0);
				hashCode = (hashCode * 397) ^ (MdAutomaticSwitchOn?.GetHashCode() ?? 0);
				hashCode = (hashCode * 397) ^ (SwitchOffDelayTime?.GetHashCode() ?? 0);
				hashCode = (hashCode * 397) ^ (StandByLevelState?.GetHashCode() ?? 0);
				hashCode = (hashCode * 397) ^ (StandByLevel?.GetHashCode() ?? 0);
				hashCode = (hashCode * 397) ^ (StandByLevelGroups?.GetHashCode() ?? 0);
				hashCode = (hashCode * 397) ^ (StandByTime?.GetHashCode() ?? 0);
				hashCode = (hashCode * 397) ^ (StateAfterPowerFailure?.GetHashCode() ?? 0);
				hashCode = (hashCode * 397) ^ (MaxLightLevel?.GetHashCode() ?? 0);
				hashCode = (hashCode * 397) ^ (MaxLightLevelGroups?.GetHashCode() ?? 0);
				hashCode = (hashCode * 397) ^ (MinLightLevel?.GetHashCode() ?? 0);
				hashCode = (hashCode * 397) ^ (MinLightLevelGroups?.GetHashCode() ?? 0);
				hashCode = (hashCode * 397) ^ (SwitchOnMode?.GetHashCode() ?? 0);
				hashCode = (hashCode * 397) ^ (SwitchOnModeGroups?.GetHashCode() ?? 0);
				hashCode = (hashCode * 397) ^ (SwitchOnLevel?.GetHashCode() ?? 0);
				hashCode = (hashCode * 397) ^ (SwitchOnLevelGroups?.GetHashCode() ?? 0);
				hashCode = (hashCode * 397) ^ (TwDetectionMode?.GetHashCode() ?? 0);
				hashCode = (hashCode * 397) ^ (SwitchOnColorTemp?.GetHashCode() ?? 0);
				hashCode = (hashCode * 397) ^ (MaxTwLevel?.GetHashCode() ?? 0);
				hashCode = (hashCode * 397) ^ (MinTwLevel?.GetHashCode() ?? 0);
				hashCode = (hashCode * 397) ^ (PhysMaxCtLevel?.GetHashCode() ?? 0);
				hashCode = (hashCode * 397) ^ (PhysMinCtLevel?.GetHashCode() ?? 0);
				hashCode = (hashCode * 397) ^ (ErrorFilter?.GetHashCode() ?? 0);
				hashCode = (hashCode * 397) ^ (PushButtonBehaviour?.GetHashCode() ?? 0);
				hashCode = (hashCode * 397) ^ (DaliParamSystemFailureLevel.GetHashCode());
				hashCode = (hashCode * 397) ^ (DaliParamPowerOnLevel.GetHashCode());

                hashCode = (hashCode * 397) ^ (SwarmEnable?.GetHashCode() ?? 0);
                hashCode = (hashCode * 397) ^ (SwarmArea?.GetHashCode() ?? 0);
                hashCode = (hashCode * 397) ^ (SwarmRoom?.GetHashCode() ?? 0);
                hashCode = (hashCode * 397) ^ (SwarmZone?.GetHashCode() ?? 0);
                hashCode = (hashCode * 397) ^ (SwarmTriggerZones?.GetHashCode() ?? 0);
                hashCode = (hashCode * 397) ^ (SwarmMdCmd?.GetHashCode() ?? 0);
                hashCode = (hashCode * 397) ^ (SwarmCentralOnCmd?.GetHashCode() ?? 0);
                hashCode = (hashCode * 397) ^ (SwarmCentralOffCmd?.GetHashCode() ?? 0);
                hashCode = (hashCode * 397) ^ (SwarmRepeatMessage?.GetHashCode() ?? 0);
                hashCode = (hashCode * 397) ^ (SwarmRtcSync?.GetHashCode() ?? 0);

                return hashCode;
			}
		}

      
    

	/// <summary>
	/// Determines equality for the parameters. This is done by comparing the pcs parameters, 
	/// other parameters have no equality check.
	/// </summary>
	/// <param name="other">Other object to compare to</param>
	/// <returns>
	/// <c>true</c> if the parameters are equal; otherwise, <c>false</c>.
	/// </returns>
	private bool Equals(ConfigParameters other)
		{
			if (this.Type != other.Type)
			{
				return false;
			}

			var parameterDict = this.GetPcsParameterList();
			var otherParameterDict = other.GetPcsParameterList();

			foreach (var keyValuePair in parameterDict)
			{
				if(!otherParameterDict[keyValuePair.Key].Equals(keyValuePair.Value)) {
				    return false;
				}
			}
			return true;
		}

        /// <summary>
        /// Gets a dictionary of pcsparameters, the name of the pcsparameter is used as key.
        /// Based of the controllertype, only a subset, which is available with this controllertype 
        /// is returned.
        /// This adjustsment is done by attributes in the class, like Esms or Esmd
        /// </summary>
        /// <param name="ignoreControllerType">If set to true all parameters will be returned, pcs expansion bord is needed and all bits 
        /// regarding all controllers need to be set</param>
        /// <returns>The pcs parameters</returns>
        public Dictionary<string, PcsParameter> GetPcsParameterList(bool ignoreControllerType = false)
		{
			var paramDict = new Dictionary<string, PcsParameter>();
			var propertyInfoArray = GetType().GetProperties();

			foreach (var propertyInfo in propertyInfoArray)
			{
				//Check if the property is derived from PcsParameter
				if (typeof(PcsParameter).IsAssignableFrom(propertyInfo.PropertyType))
				{
					var attributeSlaveMode = false;
					var attributeDaliMode = false; 
                    //Check which Type parameter the controller shall be. Some parameters are available
                    //in the all controllers. All other parameters are behind the Esms or Esmd attribute
                    //When not checking Type these are the UserTypes, meaning all UserTypes.
                    var filterPcsParameterForController = !ignoreControllerType && Type != ControllerTypes.UserType;
					if (filterPcsParameterForController)
					{	
						//Check if the parameter have the attributes to check for especific controller Types
						attributeSlaveMode = propertyInfo.GetCustomAttribute<EsmdAttribute>() != null;
						attributeDaliMode = propertyInfo.GetCustomAttribute<EsmsAttribute>() != null;
					}
				    //Check if the parameter matches the current controller type, at this point no check for
                    //Esmd attribute, meaning parameter with no attribute assigned these are the common paramerters,
                    //for alle controller
                    if (!filterPcsParameterForController || Type == ControllerTypes.LuxEyeSwitch && attributeDaliMode ||
						Type == ControllerTypes.LuxEyeDali && attributeSlaveMode ||
						Type == ControllerTypes.DaliEcoBt && attributeSlaveMode ||
						Type == ControllerTypes.DaliAcuBt && attributeSlaveMode ||
						Type == ControllerTypes.DaliEcoRtcBt && attributeSlaveMode)
				    {
                        paramDict.Add(propertyInfo.Name, propertyInfo.GetValue(this) as PcsParameter);
				    }
				}
			}
			return paramDict;
		}
	}
}
