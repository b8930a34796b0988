/*
 * Carries no settings of its own. It names 'DexalPSU-0:Enable' as the enable key; when that
 * property is absent, the feature is marked unavailable and false is returned, otherwise true.
 */
using MvvmCross.Plugin.Messenger;
using Syrovio.TFTBackend.ConfigurationService.Contracts;
using Syrovio.TFTBackend.ConfigurationService.DataModel;
using Syrovio.TFTBackend.DataModel.Feature.Contracts;
using Syrovio.TFTBackend.DataModel.Feature.Helper;

namespace Syrovio.TFTBackend.DataModel.Feature
{
	/// <summary>
	/// DexalPSUFeature
	/// </summary>
	public class DexalPSUFeature : FeatureImpl, IDexalPSUFeature
	{
		protected override string EnabledPropertyMappingName => "DexalPSU-0:Enable";

		protected override bool IsEnabledAdvanced()
		{
			if (_enabledProperty == null)
			{
				this.Info.IsAvailable = false;
				return false;
			}

			return true;
		}

		public DexalPSUFeature(IMvxMessenger messenger, IConfigurationService configurationService) : base(messenger, configurationService)
		{

		}
	}
}
