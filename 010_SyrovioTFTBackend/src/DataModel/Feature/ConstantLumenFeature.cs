/*
 * Exposes the constant-lumen settings of a configuration as typed properties over mapped
 * IEcgPropertyValue fields: a default current, an enable flag, a duty-cycle value, eight times and
 * eight adjustment levels. Getters cut each raw value to 32 bits, and setters pass it back through
 * Convert.ToUInt64. Availability is decided in IsEnabledAdvanced, which falls back to an NFC3
 * default-value check when the enable property is absent. A configuration change first replaces
 * the eight TimeOuput/AdjustmentLevelOutput snapshots with new instances. A later properties-read
 * event fills them with the current, min, max and off values, so those two events must arrive in
 * that order.
 */
using MvvmCross.Plugin.Messenger;
using Syrovio.TFTBackend.ConfigurationService.Contracts;
using Syrovio.TFTBackend.ConfigurationService.DataModel;
using Syrovio.TFTBackend.DataModel.Feature.Contracts;
using Syrovio.TFTBackend.DataModel.Feature.Helper;
using System;
using System.Collections.Generic;


namespace Syrovio.TFTBackend.DataModel.Feature
{
	/// <summary>
	/// ConstantLumenFeature.
	/// </summary>
	public class ConstantLumenFeature : FeatureImpl, IConstantLumenFeature
	{
		#region Features

		#region Private IEcgPropertyValue
		/// <summary>
		/// Read through Default. The attribute names 'OTConfig-2:DefaultOpCurrent' with
		/// 'OTConfig-1:DefaultOpCurrent' as its alternate and passes useMinMax false, as do the two
		/// CLO-Adjust mappings below.
		/// </summary>
		[EcgMapping("OTConfig-2:DefaultOpCurrent", useMinMax:false, altPropertyName1: "OTConfig-1:DefaultOpCurrent")]
		private IEcgPropertyValue _default;

		[EcgMapping("ConstLum-0:Command-ClmEnable", true)]
		private IEcgPropertyValue _enable;

		/// <summary>
		/// _dutyCycleHB1_8 and _isNFC3 are bound to the same key, 'NFC3:CLO-Adjust'. The first is
		/// read and written through ProgrammingValue; the second is only inspected through its
		/// IntDefaultValue.
		/// </summary>
		[EcgMapping("NFC3:CLO-Adjust", useMinMax:false)]
		private IEcgPropertyValue _dutyCycleHB1_8;

		[EcgMapping("NFC3:CLO-Adjust", useMinMax: false)]
		private IEcgPropertyValue _isNFC3;


		/// <summary>
		/// Each of the eight time fields names a ConstLum-0 key with the matching NFC3 CLOn key as
		/// its alternate. The adjustment-level fields below have no alternate.
		/// </summary>
		[EcgMapping("ConstLum-0:Time1", true, altPropertyName1: "NFC3:CLO1")]
		private IEcgPropertyValue _time1;

		[EcgMapping("ConstLum-0:Time2", true, altPropertyName1: "NFC3:CLO2")]
		private IEcgPropertyValue _time2;
		
		[EcgMapping("ConstLum-0:Time3", true, altPropertyName1: "NFC3:CLO3")]
		private IEcgPropertyValue _time3;
		[EcgMapping("ConstLum-0:Time4", true, altPropertyName1: "NFC3:CLO4")]
		private IEcgPropertyValue _time4;
		[EcgMapping("ConstLum-0:Time5", true, altPropertyName1: "NFC3:CLO5")]
		private IEcgPropertyValue _time5;
		[EcgMapping("ConstLum-0:Time6", true, altPropertyName1: "NFC3:CLO6")]
		private IEcgPropertyValue _time6;
		[EcgMapping("ConstLum-0:Time7", true, altPropertyName1: "NFC3:CLO7")]
		private IEcgPropertyValue _time7;
		[EcgMapping("ConstLum-0:Time8", true, altPropertyName1: "NFC3:CLO8")]
		private IEcgPropertyValue _time8;

		[EcgMapping("ConstLum-0:AdjustmentLevel1", true)]
		private IEcgPropertyValue _adjustmentLevel1;
		[EcgMapping("ConstLum-0:AdjustmentLevel2", true)]
		private IEcgPropertyValue _adjustmentLevel2;
		[EcgMapping("ConstLum-0:AdjustmentLevel3", true)]
		private IEcgPropertyValue _adjustmentLevel3;
		[EcgMapping("ConstLum-0:AdjustmentLevel4", true)]
		private IEcgPropertyValue _adjustmentLevel4;
		[EcgMapping("ConstLum-0:AdjustmentLevel5", true)]
		private IEcgPropertyValue _adjustmentLevel5;
		[EcgMapping("ConstLum-0:AdjustmentLevel6", true)]
		private IEcgPropertyValue _adjustmentLevel6;
		[EcgMapping("ConstLum-0:AdjustmentLevel7", true)]
		private IEcgPropertyValue _adjustmentLevel7;
		[EcgMapping("ConstLum-0:AdjustmentLevel8", true)]
		private IEcgPropertyValue _adjustmentLevel8;
		#endregion Private IEcgPropertyValue

		#region Public Properties

		#region Simple
		/// <summary>
		/// Every Simple getter casts the raw value to uint, keeping only its low 32 bits, so a
		/// stored 0x1_0000_0005 reads back as 5 and results always lie in 0..4294967295. Every
		/// setter goes through Convert.ToUInt64, which throws OverflowException for a negative
		/// value such as -1 rather than wrapping it.
		/// </summary>
		public long Default
		{
			get { return (uint)_default.IntValue; }
			set { _default.IntValue = Convert.ToUInt64(value); }
		}
		public long Enable
		{
			get { return (uint)_enable.IntValue; }
			set { _enable.IntValue = Convert.ToUInt64(value); }
		}
		/// <summary>
		/// Unlike the other properties, this one uses ProgrammingValue rather than IntValue, and
		/// the setter casts the converted number to the ProgrammingValue type.
		/// </summary>
		public long DutyCycleHB1_8
		{
			get { return (uint)_dutyCycleHB1_8.ProgrammingValue; }
			set { _dutyCycleHB1_8.ProgrammingValue = (ProgrammingValue)Convert.ToUInt64(value); }
		}
		/// <summary>
		/// True only when the default value of 'NFC3:CLO-Adjust', not its current value, is exactly
		/// 0xFFFF. There is no setter.
		/// </summary>
		public bool IsNFC3
		{
			get { return _isNFC3.IntDefaultValue == 0xFFFF; }
		}
		/// <summary>
		/// Setting a time or level changes only the underlying property value. The Times and
		/// AdjustmentLevels snapshots keep their old numbers until
		/// UpdateAfterConfigurationPropertiesRead runs again.
		/// </summary>
		public long Time1
		{
			get { return (uint)_time1.IntValue; }
			set { _time1.IntValue = Convert.ToUInt64(value); }
		}
		public long Time2
		{
			get { return (uint)_time2.IntValue; }
			set { _time2.IntValue = Convert.ToUInt64(value); }
		}
		public long Time3
		{
			get { return (uint)_time3.IntValue; }
			set { _time3.IntValue = Convert.ToUInt64(value); }
		}
		public long Time4
		{
			get { return (uint)_time4.IntValue; }
			set { _time4.IntValue = Convert.ToUInt64(value); }
		}
		public long Time5
		{
			get { return (uint)_time5.IntValue; }
			set { _time5.IntValue = Convert.ToUInt64(value); }
		}
		public long Time6
		{
			get { return (uint)_time6.IntValue; }
			set { _time6.IntValue = Convert.ToUInt64(value); }
		}
		public long Time7
		{
			get { return (uint)_time7.IntValue; }
			set { _time7.IntValue = Convert.ToUInt64(value); }
		}
		public long Time8
		{
			get { return (uint)_time8.IntValue; }
			set { _time8.IntValue = Convert.ToUInt64(value); }
		}
		public long AdjustmentLevel1
		{
			get { return (uint)_adjustmentLevel1.IntValue; }
			set { _adjustmentLevel1.IntValue = Convert.ToUInt64(value); }
		}
		public long AdjustmentLevel2
		{
			get { return (uint)_adjustmentLevel2.IntValue; }
			set { _adjustmentLevel2.IntValue = Convert.ToUInt64(value); }
		}
		public long AdjustmentLevel3
		{
			get { return (uint)_adjustmentLevel3.IntValue; }
			set { _adjustmentLevel3.IntValue = Convert.ToUInt64(value); }
		}
		public long AdjustmentLevel4
		{
			get { return (uint)_adjustmentLevel4.IntValue; }
			set { _adjustmentLevel4.IntValue = Convert.ToUInt64(value); }
		}
		public long AdjustmentLevel5
		{
			get { return (uint)_adjustmentLevel5.IntValue; }
			set { _adjustmentLevel5.IntValue = Convert.ToUInt64(value); }
		}
		public long AdjustmentLevel6
		{
			get { return (uint)_adjustmentLevel6.IntValue; }
			set { _adjustmentLevel6.IntValue = Convert.ToUInt64(value); }
		}
		public long AdjustmentLevel7
		{
			get { return (uint)_adjustmentLevel7.IntValue; }
			set { _adjustmentLevel7.IntValue = Convert.ToUInt64(value); }
		}
		public long AdjustmentLevel8
		{
			get { return (uint)_adjustmentLevel8.IntValue; }
			set { _adjustmentLevel8.IntValue = Convert.ToUInt64(value); }
		}
		#endregion Simple
		#endregion Public Properties

		/// <summary>
		/// Same key as the _enable mapping; IsEnabledAdvanced below only checks whether
		/// _enabledProperty is null.
		/// </summary>
		protected override string EnabledPropertyMappingName => "ConstLum-0:Command-ClmEnable";

		/// <summary>
		/// With _enabledProperty set, the feature counts as enabled outright. Without it, an NFC3
		/// configuration defers to ValidateNFC3DefaultValues and leaves Info.IsAvailable untouched;
		/// any other configuration is marked unavailable and reported as disabled.
		/// </summary>
		protected override bool IsEnabledAdvanced()
		{
			if (_enabledProperty == null)
			{
				if (IsNFC3)
				{
					return ValidateNFC3DefaultValues();
				}
				else
				{
					this.Info.IsAvailable = false;
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Returns false only when the duty cycle is 0xFFFF, Time1 to Time7 hold 0xF0 to 0xF6 in
		/// order, and Time8 holds 0xF7. Because of the trailing ||, any Time8 other than 0xF7 gives
		/// true whatever the rest hold; for example, Time8 = 0xF8 returns true. The time checks
		/// compare the raw IntValue, not the 32-bit property value.
		/// </summary>
		protected bool ValidateNFC3DefaultValues()
		{
			return !(DutyCycleHB1_8 == 0xFFFF && _time1.IntValue == 0xF0 && _time2.IntValue == 0xF1 && _time3.IntValue == 0xF2 && _time4.IntValue == 0xF3 && _time5.IntValue == 0xF4 && _time6.IntValue == 0xF5 && _time7.IntValue == 0xF6) || _time8.IntValue != 0xF7;
		}

		/// <summary>
		/// These snapshot objects are null until OnConfigurationChange has run Init, and they only
		/// receive values when UpdateAfterConfigurationPropertiesRead runs. The Min, Max and Off
		/// sets mirror each field's IntMinValue, IntMaxValue and IntOffValue.
		/// </summary>
		public TimeOuput Times { get; set; }
		public TimeOuput TimesMin { get; set; }
		public TimeOuput TimesMax { get; set; }
		public TimeOuput TimesOff { get; set; }
		public AdjustmentLevelOutput AdjustmentLevels { get; set; }
		public AdjustmentLevelOutput AdjustmentLevelsMin { get; set; }
		public AdjustmentLevelOutput AdjustmentLevelsMax { get; set; }
		public AdjustmentLevelOutput AdjustmentLevelsOff { get; set; }

		#endregion Features
		/// <summary>
		/// Initializes a new instance of the <see cref="ConstantLumenFeature"/> class.
		/// </summary>
		/// <param name="messenger">Messenger.</param>
		/// <param name="configurationService">Configuration service.</param>
		public ConstantLumenFeature(IMvxMessenger messenger, IConfigurationService configurationService) : base(messenger, configurationService)
		{
		}

		/// <summary>
		/// Ignores both dictionaries and only reallocates the snapshot objects, so any reference a
		/// caller kept to an earlier Times or AdjustmentLevels instance no longer sees updates.
		/// </summary>
		public override void OnConfigurationChange(Dictionary<string, OperatingMode> operatingModesDictonary, Dictionary<string, EcgProperty> propertyDictonary)
		{
			Init();
		}

		/// <summary>
		/// Precondition: OnConfigurationChange must have run at least once. Otherwise the snapshot
		/// properties are still null and the update throws NullReferenceException.
		/// </summary>
		public override void OnConfigurationPropertiesRead()
		{
			UpdateAfterConfigurationPropertiesRead();
		}
		
		private void Init()
		{
			InitTimes();
			InitAdjustmentLevels();
		}

		private void UpdateAfterConfigurationPropertiesRead()
		{
			UpdateTimes();
			UpdateAdjustmentLevels();
		}

		private void InitTimes()
		{
			Times = new TimeOuput();
			TimesMin = new TimeOuput();
			TimesMax = new TimeOuput();
			TimesOff = new TimeOuput();
		}

		private void InitAdjustmentLevels()
		{
			AdjustmentLevels = new AdjustmentLevelOutput();
			AdjustmentLevelsMin = new AdjustmentLevelOutput();
			AdjustmentLevelsMax = new AdjustmentLevelOutput();
			AdjustmentLevelsOff = new AdjustmentLevelOutput();
		}

		/// <summary>
		/// Copies each time field into the element with the same number, once for the current value
		/// and once each for min, max and off. Every value is truncated to uint, as the getters do.
		/// </summary>
		private void UpdateTimes()
		{
			Times.Element1 = (uint)_time1.IntValue;
			Times.Element2 = (uint)_time2.IntValue;
			Times.Element3 = (uint)_time3.IntValue;
			Times.Element4 = (uint)_time4.IntValue;
			Times.Element5 = (uint)_time5.IntValue;
			Times.Element6 = (uint)_time6.IntValue;
			Times.Element7 = (uint)_time7.IntValue;
			Times.Element8 = (uint)_time8.IntValue;

			TimesMin.Element1 = (uint)_time1.IntMinValue;
			TimesMin.Element2 = (uint)_time2.IntMinValue;
			TimesMin.Element3 = (uint)_time3.IntMinValue;
			TimesMin.Element4 = (uint)_time4.IntMinValue;
			TimesMin.Element5 = (uint)_time5.IntMinValue;
			TimesMin.Element6 = (uint)_time6.IntMinValue;
			TimesMin.Element7 = (uint)_time7.IntMinValue;
			TimesMin.Element8 = (uint)_time8.IntMinValue;

			TimesMax.Element1 = (uint)_time1.IntMaxValue;
			TimesMax.Element2 = (uint)_time2.IntMaxValue;
			TimesMax.Element3 = (uint)_time3.IntMaxValue;
			TimesMax.Element4 = (uint)_time4.IntMaxValue;
			TimesMax.Element5 = (uint)_time5.IntMaxValue;
			TimesMax.Element6 = (uint)_time6.IntMaxValue;
			TimesMax.Element7 = (uint)_time7.IntMaxValue;
			TimesMax.Element8 = (uint)_time8.IntMaxValue;

			TimesOff.Element1 = (uint)_time1.IntOffValue;
			TimesOff.Element2 = (uint)_time2.IntOffValue;
			TimesOff.Element3 = (uint)_time3.IntOffValue;
			TimesOff.Element4 = (uint)_time4.IntOffValue;
			TimesOff.Element5 = (uint)_time5.IntOffValue;
			TimesOff.Element6 = (uint)_time6.IntOffValue;
			TimesOff.Element7 = (uint)_time7.IntOffValue;
			TimesOff.Element8 = (uint)_time8.IntOffValue;
		}

		/// <summary>
		/// Same layout as UpdateTimes, applied to the eight adjustment-level fields.
		/// </summary>
		private void UpdateAdjustmentLevels()
		{
			AdjustmentLevels.Element1 = (uint)_adjustmentLevel1.IntValue;
			AdjustmentLevels.Element2 = (uint)_adjustmentLevel2.IntValue;
			AdjustmentLevels.Element3 = (uint)_adjustmentLevel3.IntValue;
			AdjustmentLevels.Element4 = (uint)_adjustmentLevel4.IntValue;
			AdjustmentLevels.Element5 = (uint)_adjustmentLevel5.IntValue;
			AdjustmentLevels.Element6 = (uint)_adjustmentLevel6.IntValue;
			AdjustmentLevels.Element7 = (uint)_adjustmentLevel7.IntValue;
			AdjustmentLevels.Element8 = (uint)_adjustmentLevel8.IntValue;

			AdjustmentLevelsMin.Element1 = (uint)_adjustmentLevel1.IntMinValue;
			AdjustmentLevelsMin.Element2 = (uint)_adjustmentLevel2.IntMinValue;
			AdjustmentLevelsMin.Element3 = (uint)_adjustmentLevel3.IntMinValue;
			AdjustmentLevelsMin.Element4 = (uint)_adjustmentLevel4.IntMinValue;
			AdjustmentLevelsMin.Element5 = (uint)_adjustmentLevel5.IntMinValue;
			AdjustmentLevelsMin.Element6 = (uint)_adjustmentLevel6.IntMinValue;
			AdjustmentLevelsMin.Element7 = (uint)_adjustmentLevel7.IntMinValue;
			AdjustmentLevelsMin.Element8 = (uint)_adjustmentLevel8.IntMinValue;

			AdjustmentLevelsMax.Element1 = (uint)_adjustmentLevel1.IntMaxValue;
			AdjustmentLevelsMax.Element2 = (uint)_adjustmentLevel2.IntMaxValue;
			AdjustmentLevelsMax.Element3 = (uint)_adjustmentLevel3.IntMaxValue;
			AdjustmentLevelsMax.Element4 = (uint)_adjustmentLevel4.IntMaxValue;
			AdjustmentLevelsMax.Element5 = (uint)_adjustmentLevel5.IntMaxValue;
			AdjustmentLevelsMax.Element6 = (uint)_adjustmentLevel6.IntMaxValue;
			AdjustmentLevelsMax.Element7 = (uint)_adjustmentLevel7.IntMaxValue;
			AdjustmentLevelsMax.Element8 = (uint)_adjustmentLevel8.IntMaxValue;

			AdjustmentLevelsOff.Element1 = (uint)_adjustmentLevel1.IntOffValue;
			AdjustmentLevelsOff.Element2 = (uint)_adjustmentLevel2.IntOffValue;
			AdjustmentLevelsOff.Element3 = (uint)_adjustmentLevel3.IntOffValue;
			AdjustmentLevelsOff.Element4 = (uint)_adjustmentLevel4.IntOffValue;
			AdjustmentLevelsOff.Element5 = (uint)_adjustmentLevel5.IntOffValue;
			AdjustmentLevelsOff.Element6 = (uint)_adjustmentLevel6.IntOffValue;
			AdjustmentLevelsOff.Element7 = (uint)_adjustmentLevel7.IntOffValue;
			AdjustmentLevelsOff.Element8 = (uint)_adjustmentLevel8.IntOffValue;
		}
	}
}
