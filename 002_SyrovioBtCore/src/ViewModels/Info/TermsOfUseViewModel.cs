/*
 * Shows the localized terms of use, loaded when the view model starts from an HTML resource next
 * to AppResources, like the licences and the privacy agreement.
 */
using System;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.ViewModels.Common;

namespace Syrovio.Bt.Core.ViewModels.Info
{
    public class TermsOfUseViewModel : ConnectionBaseViewModel
    {
        private string _termsOfUse;

        public TermsOfUseViewModel()
        {
            Title = AppResources.TermsOfUse;
        }

        public override void Start()
        {
            base.Start();
            try
            {
                _termsOfUse = ResourceUtils.GetLocalizedResourceContent(LocalizationService, typeof(AppResources).Namespace + "." + "TermsOfUse.html");
                RaisePropertyChanged(nameof(TermsOfUse));
            }
            catch (Exception e)
            {
                MvxLogger.Trace(e.Message);
            }
        }

        public string TermsOfUse => _termsOfUse;
    }
}
