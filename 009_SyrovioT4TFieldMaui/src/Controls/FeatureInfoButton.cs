using Syrovio.TFTBackend.DataModel.Feature.Contracts;

namespace Syrovio.T4TField.Maui.Controls
{
    /// <summary>
    /// Data of a feature tile (FeatureHomeButton): a tile button for one feature, with the icons of
    /// its warning, error and lock states.
    /// </summary>
    public partial class FeatureInfoButton : ImageButton
    {
        public FeatureInfoButton(IFeatureInfo featureInfo)
        {
            FeatureInfo = featureInfo;
        }

        /// <summary>
        /// Gets the feature the tile stands for.
        /// </summary>
        public IFeatureInfo FeatureInfo { get; }

        public string WarningIconLink { get; set; }

        public string ErrorIconLink { get; set; }

        public string LockMasterIconLink { get; set; }

        public string LockServiceIconLink { get; set; }
    }
}
