/*
 * Dimming feature state: a minimum and maximum range, a selected mode index, and the list of
 * offered modes, which the constructor fills through Init.
 */
using MvvmCross.Plugin.Messenger;
using Syrovio.TFTBackend.ConfigurationService.Contracts;
using Syrovio.TFTBackend.DataModel.Data.Contracts;
using Syrovio.TFTBackend.DataModel.Feature.Helper;
using System.Collections.Generic;

namespace Syrovio.TFTBackend.DataModel.Data
{
    public class DimmingModeData : FeatureImpl, IDimmingModeData
    {
        public double MaxDimmingRange { get; set; }
        public double MinDimmingRange { get; set; }
        public List<DimmingMode> ModesCollection { get; set; }
        public int SelectedDimmingMode { get; set; }

        public DimmingModeData(IMvxMessenger messenger, IConfigurationService configurationService) : base(messenger, configurationService)
        {
            Init();
        }

        /// <summary>
        /// Replaces the list instead of clearing it, so each call leaves exactly one mode. Code
        /// holding the old list no longer sees changes.
        /// </summary>
        public void Init()
        {
            ModesCollection = new List<DimmingMode>();
            ModesCollection.Add(DimmingMode.DimModeAstroStepDIM);
        }
    }
}
