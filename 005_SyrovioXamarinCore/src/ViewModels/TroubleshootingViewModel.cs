/*
 * Holds the troubleshooting screen's list of options, each with a title, a description and its own
 * nested option list. The constructor leaves the list empty; Start replaces it with two fixed
 * entries whose nested lists are empty, then raises a change notification because the
 * auto-property setter raises none.
 */
#region

using System.Collections.Generic;
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.ViewModels.Common;

#endregion

namespace Syrovio.Xamarin.Core.ViewModels
{
    public class TroubleshootingViewModel : ConnectionBaseViewModel
    {
        #region Constructors and Destructors

        public TroubleshootingViewModel()
        {
            Title = AppResources.Troubleshooting;
            TroubleshootingOptionList = new List<TroubleshootingOptionViewModel>();
        }


        #endregion

        public List<TroubleshootingOptionViewModel> TroubleshootingOptionList { get; set; }

        public override void Start()
        {
            base.Start();
            // Rebuilt on every Start, so a repeated start replaces the list instead of adding
            // duplicates.
            TroubleshootingOptionList = new List<TroubleshootingOptionViewModel>()
            {
                new TroubleshootingOptionViewModel()
                {
                    Title = AppResources.TroubleshootingLedOnAutomatically,
                    Description = AppResources.TroubleshootingLedOnAutomaticallyDescription,
                    TroubleshootingOptionList = new List<TroubleshootingOptionViewModel>()
                },
                new TroubleshootingOptionViewModel()
                {
                    Title = AppResources.TroubleshootingLightSwitchesTooEarly,
                    Description = AppResources.TroubleshootingLightSwitchesTooEarlyDescription,
                    TroubleshootingOptionList = new List<TroubleshootingOptionViewModel>()
                }
            };

            RaisePropertyChanged(nameof(TroubleshootingOptionList));
        }

        #region Parameter

        /// <summary>
        /// Hides the base Parameter type with new and only passes isModal to
        /// BaseViewModelParameter.
        /// </summary>
        public new class Parameter : BaseViewModelParameter
        {
            #region Constructors and Destructors

            public Parameter(bool isModal)
                : base(isModal)
            {
            }

            #endregion
        }

        #endregion
    }

    /// <summary>
    /// Plain data holder without change notification; the nested list lets an option contain
    /// sub-options.
    /// </summary>
    public class TroubleshootingOptionViewModel
    {
        /// <summary>
        /// Starts with an empty nested list, so readers never see null unless a caller assigns it.
        /// </summary>
        public TroubleshootingOptionViewModel()
        {
            TroubleshootingOptionList = new List<TroubleshootingOptionViewModel>();
        }
        public List<TroubleshootingOptionViewModel> TroubleshootingOptionList { get; set; }


        public string Title { get; set; }

        public string Description { get; set; }
    }
}
