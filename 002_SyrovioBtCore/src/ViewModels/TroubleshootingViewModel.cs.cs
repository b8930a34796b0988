/*
 * Provides a fixed troubleshooting list of two entries. Each entry has a title and description
 * from the app resources and an empty child list, so options can be nested. Start builds the list,
 * replacing the empty one set in the constructor, and raises a change notification so the bound
 * view reads the new list.
 */
using System.Collections.Generic;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.ViewModels.Common;

namespace Syrovio.Bt.Core.ViewModels
{
    public class TroubleshootingViewModel : ConnectionBaseViewModel
    {

        public TroubleshootingViewModel()
        {
            Title = AppResources.Troubleshooting;
            // Set here so the view can bind to a non-null, empty list before Start runs.
            TroubleshootingOptionList = new List<TroubleshootingOptionViewModel>();
        }

        public List<TroubleshootingOptionViewModel> TroubleshootingOptionList { get; set; }

        public override void Start()
        {
            base.Start();

            TroubleshootingOptionList = new List<TroubleshootingOptionViewModel>
            {
                new TroubleshootingOptionViewModel
                {
                    Title = AppResources.TroubleshootingLedOnAutomatically,
                    Description = AppResources.TroubleshootingLedOnAutomaticallyDescription,
                    TroubleshootingOptionList = new List<TroubleshootingOptionViewModel>()
                },
                new TroubleshootingOptionViewModel
                {
                    Title = AppResources.TroubleshootingLightSwitchesTooEarly,
                    Description = AppResources.TroubleshootingLightSwitchesTooEarlyDescription,
                    TroubleshootingOptionList = new List<TroubleshootingOptionViewModel>()
                }
            };
            // The property's setter does not notify, so this raise is what makes the view pick up
            // the replaced list.
            RaisePropertyChanged("TroubleshootingOptionList");
        }

        public class Parameter : BaseViewModelParameter
        {
            public Parameter(bool isModal)
                :  base(isModal)
            {

            }
        }
    }

    /// <summary>
    /// Each option can hold nested options. The constructor starts the child list empty so it is
    /// not null unless it is reassigned.
    /// </summary>
    public class TroubleshootingOptionViewModel
    {
        public List<TroubleshootingOptionViewModel> TroubleshootingOptionList { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }

        public TroubleshootingOptionViewModel()
        {
            TroubleshootingOptionList = new List<TroubleshootingOptionViewModel>();
        }
    }
}
