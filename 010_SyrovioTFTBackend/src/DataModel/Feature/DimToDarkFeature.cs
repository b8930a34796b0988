/*
 * Exposes a single read-only Active flag, mapped to 'D2D-0:Config-Enable' with
 * 'GFM-1:D2DConfig-Enable' as its alternate, and decides availability with a fallback to that
 * alternate key.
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
	/// DimToDarkFeature.
	/// </summary>
	public class DimToDarkFeature : FeatureImpl, IDimToDarkFeature
	{
		#region Features

		#region Private IEcgPropertyValue
		[EcgMapping("D2D-0:Config-Enable", true, altPropertyName1:"GFM-1:D2DConfig-Enable")]
		private IEcgPropertyValue _active;

		#endregion Private IEcgPropertyValue

		#region Public Properties

		#region Simple
		public bool Active
		{
			// True whenever the value, cut to 32 bits, differs from the off value.
			get => !((UInt32)_active.IntValue == _active.IntOffValue);
		}
		#endregion Simple
		#endregion Public Properties

		#endregion Features
		protected override string EnabledPropertyMappingName => "D2D-0:Config-Enable";

		protected override bool IsEnabledAdvanced()
		{
			// When the primary enable property is missing, the alternate key is looked up directly
			// in the configuration dictionary. A missing key makes the feature unavailable, and so
			// does a present key whose min equals its max. Otherwise the result is Active, and
			// Info.IsAvailable is left as it was.
			if (_enabledProperty == null)
			{
				// if the alternative mapping has min=max the feature is not available
				var dict = _theConfigurationService.GetConfigurationPropertyDictionary();
				EcgProperty altProperty;
				if (dict.TryGetValue("GFM-1:D2DConfig-Enable", out altProperty))
				{
					if (altProperty.IntMaxValue == altProperty.IntMinValue)
					{
						this.Info.IsAvailable = false;
						return false;
					}

					return Active;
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
		/// Initializes a new instance of the <see cref="DimToDarkFeature"/> class.
		/// </summary>
		/// <param name="messenger">Messenger.</param>
		/// <param name="configurationService">Configuration service.</param>
		public DimToDarkFeature(IMvxMessenger messenger, IConfigurationService configurationService) : base(messenger, configurationService) { }
	}
}
