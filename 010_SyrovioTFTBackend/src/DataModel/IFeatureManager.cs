/*
 * Gives the features and their info, looks up one type's info, and rebuilds the list.
 */
using System.Collections.Generic;
using Syrovio.TFTBackend.DataModel.Feature.Contracts;

namespace Syrovio.TFTBackend.DataModel
{
    public interface IFeatureManager
    {
        List<IFeature> GetFeatureList();

        List<IFeatureInfo> GetAllFeaturesInfoList();

        IFeatureInfo GetFeatureInfoByType(FeatureType featureType);

        void UpdateFeatureList();
    }
}
