/*
 * Wraps the corridor-function settings of a configuration: a mains frequency, three read-only
 * push-enable flags, and ten fade, hold, level and startup values. Every field except the
 * frequency maps to a TDiCorridor-1 key with a TDiCorridor-5 alternate. Numeric getters cut the
 * raw value to 32 bits, and availability depends only on whether the enable property was found.
 */
using MvvmCross.Plugin.Messenger;
using Syrovio.TFTBackend.ConfigurationService.Contracts;
using Syrovio.TFTBackend.ConfigurationService.DataModel;
using Syrovio.TFTBackend.DataModel.Feature.Contracts;
using Syrovio.TFTBackend.DataModel.Feature.Helper;
using System;

namespace Syrovio.TFTBackend.DataModel.Feature
{
	public class CorridorFeature : FeatureImpl, ICorridorFeature
	{
		#region Features

		#region Private IEcgPropertyValue
		/// <summary>
		/// This is the only field here with useMinMax true and no alternate key.
		/// </summary>
		[EcgMapping("MainsFrequency", true)]
		private IEcgPropertyValue _frequency;

		[EcgMapping("TDiCorridor-1:TDConfig-ShortPushEnable", useMinMax: false, altPropertyName1: "TDiCorridor-5:TDConfig-ShortPushEnable")]
		private IEcgPropertyValue _switchOnOff;

		[EcgMapping("TDiCorridor-1:TDConfig-DoublPushEnable", useMinMax: false, altPropertyName1: "TDiCorridor-5:TDConfig-DoublPushEnable")]
		private IEcgPropertyValue _setResetLevel;

		[EcgMapping("TDiCorridor-1:TDConfig-LongPushEnable", useMinMax: false, altPropertyName1: "TDiCorridor-5:TDConfig-LongPushEnable")]
		private IEcgPropertyValue _dimUpDown;

		/// <summary>
		/// The digits in these field names do not follow the key suffixes, so go by the key when
		/// matching them. _fadeTime1 is FadeUpTime, _holdTime2 is CFHoldTime0, _fadeTime3 is
		/// FadeDownTime, _holdTime4 is CFHoldTime1, _fadeTime5 is CFFadeTime2 and _holdTime6 is
		/// CFHoldTime2.
		/// </summary>
		[EcgMapping("TDiCorridor-1:FadeUpTime", useMinMax: false, altPropertyName1: "TDiCorridor-5:FadeUpTime")]
		private IEcgPropertyValue _fadeTime1;

		[EcgMapping("TDiCorridor-1:CFHoldTime0", useMinMax: false, altPropertyName1: "TDiCorridor-5:CFHoldTime0")]
		private IEcgPropertyValue _holdTime2;

		[EcgMapping("TDiCorridor-1:TDSwitchOnLevel", useMinMax: false, altPropertyName1: "TDiCorridor-5:TDSwitchOnLevel")]
		private IEcgPropertyValue _operativeDaliLevel;

		[EcgMapping("TDiCorridor-1:FadeDownTime", useMinMax: false, altPropertyName1: "TDiCorridor-5:FadeDownTime")]
		private IEcgPropertyValue _fadeTime3;

		[EcgMapping("TDiCorridor-1:CFHoldTime1", useMinMax: false, altPropertyName1: "TDiCorridor-5:CFHoldTime1")]
		private IEcgPropertyValue _holdTime4;

		[EcgMapping("TDiCorridor-1:CFLevel0", useMinMax: false, altPropertyName1: "TDiCorridor-5:CFLevel0")]
		private IEcgPropertyValue _standbyDaliLevel;

		[EcgMapping("TDiCorridor-1:CFFadeTime2", useMinMax: false, altPropertyName1: "TDiCorridor-5:CFFadeTime2")]
		private IEcgPropertyValue _fadeTime5;

		[EcgMapping("TDiCorridor-1:CFHoldTime2", useMinMax: false, altPropertyName1: "TDiCorridor-5:CFHoldTime2")]
		private IEcgPropertyValue _holdTime6;

		[EcgMapping("TDiCorridor-1:CFLevel2", useMinMax: false, altPropertyName1: "TDiCorridor-5:CFLevel2")]
		private IEcgPropertyValue _standby2DaliLevel;

		[EcgMapping("TDiCorridor-1:CFPowerOnBehavior", useMinMax: false, altPropertyName1: "TDiCorridor-5:CFPowerOnBehavior")]
		private IEcgPropertyValue _startupBehaviour;

		#endregion Private IEcgPropertyValue

		#region Public Properties

		#region Simple
		/// <summary>
		/// The setter casts with (UInt32) instead of Convert.ToUInt64, so in the default unchecked
		/// context out-of-range input wraps silently: -1 is stored as 4294967295 and 0x1_0000_0032
		/// as 50. The setters below throw OverflowException on a negative value instead.
		/// </summary>
		public Int64 Frequency { get { return (UInt32)_frequency.IntValue; } set { _frequency.IntValue = (UInt32)value; } }

		/// <summary>
		/// Read-only flag that is true whenever the current value differs from the property's off
		/// value. SetResetLevel and DimUpDown follow the same rule.
		/// </summary>
		public bool SwitchOnOff { 
			get => !(_switchOnOff.IntValue == _switchOnOff.IntOffValue);  
		}

		public bool SetResetLevel
		{
			get => !(_setResetLevel.IntValue == _setResetLevel.IntOffValue);
		}

		public bool DimUpDown
		{
			get => !(_dimUpDown.IntValue == _dimUpDown.IntOffValue);
		}

		public Int64 FadeTime1 { get { return (UInt32)_fadeTime1.IntValue; } set { _fadeTime1.IntValue = Convert.ToUInt64(value); } }
		public Int64 HoldTime2 { get { return (UInt32)_holdTime2.IntValue; } set { _holdTime2.IntValue = Convert.ToUInt64(value); } }
		public Int64 OperativeDaliLevel { get { return (UInt32)_operativeDaliLevel.IntValue; } set { _operativeDaliLevel.IntValue = Convert.ToUInt64(value); } }
		public Int64 FadeTime3 { get { return (UInt32)_fadeTime3.IntValue; } set { _fadeTime3.IntValue = Convert.ToUInt64(value); } }
		public Int64 HoldTime4 { get { return (UInt32)_holdTime4.IntValue; } set { _holdTime4.IntValue = Convert.ToUInt64(value); } }
		public Int64 StandbyDaliLevel { get { return (UInt32)_standbyDaliLevel.IntValue; } set { _standbyDaliLevel.IntValue = Convert.ToUInt64(value); } }
		public Int64 FadeTime5 { get { return (UInt32)_fadeTime5.IntValue; } set { _fadeTime5.IntValue = Convert.ToUInt64(value); } }
		public Int64 HoldTime6 { get { return (UInt32)_holdTime6.IntValue; } set { _holdTime6.IntValue = Convert.ToUInt64(value); } }
		public Int64 Standby2DaliLevel { get { return (UInt32)_standby2DaliLevel.IntValue; } set { _standby2DaliLevel.IntValue = Convert.ToUInt64(value); } }
		public Int64 StartupBehaviour { get { return (UInt32)_startupBehaviour.IntValue; } set { _startupBehaviour.IntValue = Convert.ToUInt64(value); } }

		#endregion Simple
		#endregion Public Properties

		#endregion Features
		/// <summary>
		/// Unlike the field mappings, this key has no TDiCorridor-5 counterpart here.
		/// </summary>
		protected override string EnabledPropertyMappingName => "TDiCorridor-1:TDConfig-TDCFEnable";

		/// <summary>
		/// Without the enable property, the feature is marked unavailable and reported as disabled.
		/// Otherwise it counts as enabled without looking at the enable value.
		/// </summary>
		protected override bool IsEnabledAdvanced()
		{
			if (_enabledProperty == null)
			{
				this.Info.IsAvailable = false;
				return false;
			}

			return true;
		}

		public CorridorFeature(IMvxMessenger messenger, IConfigurationService configurationService) : base(messenger, configurationService)
		{

		}
	}
}
