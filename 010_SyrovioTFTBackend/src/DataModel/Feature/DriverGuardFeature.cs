/*
 * Exposes three DG-0 derating settings as 64-bit properties that keep only the low 32 bits on read
 * and reject negative values on write through Convert.ToUInt64. The enable key 'DG-0:Enable' is
 * not among the mapped fields, and a missing enable property marks the feature unavailable.
 */
using MvvmCross.Plugin.Messenger;
using Syrovio.TFTBackend.ConfigurationService.Contracts;
using Syrovio.TFTBackend.ConfigurationService.DataModel;
using Syrovio.TFTBackend.DataModel.Feature.Contracts;
using Syrovio.TFTBackend.DataModel.Feature.Helper;
using System;


namespace Syrovio.TFTBackend.DataModel.Feature
{
	/// <summary>
	/// DriverGuardFeature.
	/// </summary>
	public class DriverGuardFeature : FeatureImpl, IDriverGuardFeature
	{
		#region Features

		#region Private IEcgPropertyValue
		[EcgMapping("DG-0:PrestartDerating", true)]
		private IEcgPropertyValue _prestartDerating;

		[EcgMapping("DG-0:DeratingLevel", true)]
		private IEcgPropertyValue _deratingLevel;

		[EcgMapping("DG-0:PowerDeratingLevel", true)]
		private IEcgPropertyValue _powerDeratingLevel;
		#endregion Private IEcgPropertyValue

		#region Public Properties

		#region Simple
		public long PrestartDerating { get { return (uint)_prestartDerating.IntValue; } set { _prestartDerating.IntValue = Convert.ToUInt64(value); } }
		public long DeratingLevel { get { return (uint)_deratingLevel.IntValue; } set { _deratingLevel.IntValue = Convert.ToUInt64(value); } }
		public long PowerDeratingLevel { get { return (uint)_powerDeratingLevel.IntValue; } set { _powerDeratingLevel.IntValue = Convert.ToUInt64(value); } }
		#endregion Simple
		#endregion Public Properties

		#endregion Features
		protected override string EnabledPropertyMappingName => "DG-0:Enable";

		/// <summary>
		/// Only the presence of the enable property is tested, not its value; a null property sets
		/// Info.IsAvailable to false.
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

		public DriverGuardFeature(IMvxMessenger messenger, IConfigurationService configurationService) : base(messenger, configurationService)
		{

		}
	}
}
