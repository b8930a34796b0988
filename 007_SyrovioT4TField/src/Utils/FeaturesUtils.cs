/*
 * Reaches the IoC container to list the features the feature manager knows about and to construct
 * the view models that make up the screens for one feature type. Both methods resolve their
 * objects at call time, so the container must already be set up before either is called.
 */
using Syrovio.T4TField.ViewModels;
using Syrovio.T4TField.ViewModels.FeaturesViewModel;
using Syrovio.TFTBackend.DataModel;
using Syrovio.TFTBackend.DataModel.Feature.Contracts;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Syrovio.T4TField.Utils
{
    public static class FeaturesUtils
    {

        /**
        * Method that return a list of available features.
        * 
        * @return list of available features.
        *  
        */
        public static List<IFeatureInfo> getListOfAvailableFeatures()
        {

            // The manager is resolved on every call, and the list it returns is passed back
            // unchanged.
            var featuresManager = MvvmCross.Mvx.IoCProvider.Resolve<IFeatureManager>();
            List<IFeatureInfo> availableFeatures = featuresManager.GetAllFeaturesInfoList();

            return availableFeatures;
        }

        /**
         * Method that return the view model of a specific feature type.
         * 
         * @param FeatureType: feature type
         * @return List<BaseFeatureViewModel>: list of view model of feature tpe
         * 
         */
        public static List<BaseFeatureViewModel> getListOfViewModelByFeaturesType(FeatureType FeatureType)
        {
            var lstFeatureViewModel = new List<BaseFeatureViewModel>();

            // The view models are added in a fixed order, so for AstroDim the AstroDimViewModel
            // always comes before AstroDimInformationViewModel. A feature type without a case
            // here, like CircadianLighting, gives back an empty list rather than null.
            switch (FeatureType)
            {
                case FeatureType.AstroDim:
                    // IoCConstruct builds a new instance on every call, so each call to this
                    // method yields fresh view models.
                    lstFeatureViewModel.Add((MvvmCross.Mvx.IoCProvider.IoCConstruct(typeof(AstroDimViewModel)) as AstroDimViewModel));
                    lstFeatureViewModel.Add((MvvmCross.Mvx.IoCProvider.IoCConstruct(typeof(AstroDimInformationViewModel)) as AstroDimInformationViewModel));
                    break;
                case FeatureType.CircadianLighting:
                    break;
                case FeatureType.TuningFactor:
                    lstFeatureViewModel.Add((MvvmCross.Mvx.IoCProvider.IoCConstruct(typeof(TuningFactorViewModel)) as TuningFactorViewModel));
                    break;
                    
            }

            return lstFeatureViewModel;
        }
    }
}
