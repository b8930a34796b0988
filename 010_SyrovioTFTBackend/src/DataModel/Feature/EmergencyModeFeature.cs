/*
 * Exposes the emergency DC light level and a read-only DALI parameter lock flag. The flag is true
 * whenever its value, cut to 32 bits, differs from the off value.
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
	/// EmergencyModeFeature.
	/// </summary>
	public class EmergencyModeFeature : FeatureImpl, IEmergencyModeFeature
	{
		[EcgMapping("Emergency-0:DCLightLevel", true)]
		private IEcgPropertyValue _dcLightLevel;

		[EcgMapping("Emergency-0:ConfigLock-DaliParamLock", true)]
		private IEcgPropertyValue _lockDali;

		public long DCLightLevel { get => (UInt32)_dcLightLevel.IntValue; set => _dcLightLevel.IntValue = Convert.ToUInt64(value); }
		public bool LockDali { get => (UInt32)_lockDali.IntValue != _lockDali.IntOffValue; }

		/// <summary>
		/// Availability depends on 'Emergency-0:StatusInfo-DCDetectionStatus', a key distinct from
		/// both mapped fields. Without that property, the feature is marked unavailable.
		/// </summary>
		protected override string EnabledPropertyMappingName => "Emergency-0:StatusInfo-DCDetectionStatus";

		protected override bool IsEnabledAdvanced()
		{
			if (_enabledProperty == null)
			{
				this.Info.IsAvailable = false;
				return false;
			}
			return true;
		}

		public EmergencyModeFeature(IMvxMessenger messenger, IConfigurationService configurationService) : base(messenger, configurationService)
		{

		}
	}
}
