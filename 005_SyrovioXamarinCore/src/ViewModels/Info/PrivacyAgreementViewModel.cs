/*
 * Loads the privacy agreement text from an embedded HTML resource and exposes it to the view. The
 * resource is chosen by app flavour and localized through the localization service. A command to
 * confirm reading closes the screen through the base cancel, and a modal flag is read from the
 * navigation parameter.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;
using Xamarin.Forms;
using Syrovio.Xamarin.Core.Common.Contracts;
using Syrovio.Xamarin.Core.Common.Utils;
using Syrovio.Xamarin.Core.Common.Utils.Interface;
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.ViewModels.Common;
using MvvmCross.Platform;
using Syrovio.Xamarin.Core.Utils;

namespace Syrovio.Xamarin.Core.ViewModels.Info
{
    [Permission(AppType.Control)]
    public class PrivacyAgreementViewModel : ConnectionBaseViewModel
    {
        private string _privacyAgreement;
        private ICommand _iReadCommand;

        public PrivacyAgreementViewModel()
        {
            Title = AppResources.PrivacyAgreement;
        }


        public override void Start()
        {
            base.Start();

            //
            // Loading html content
            //
            try
            {
                // Loading html content from resource files
                var resourceName = Globals.IsUserApp
                    ? $"{typeof(AppResources).Namespace}.PrivacyAgreement_control.html"
                    : $"{typeof(AppResources).Namespace}.PrivacyAgreement_config.html";
                var privacyAgreement = ResourceUtils.GetLocalizedResourceContent(LocalizationService, resourceName);

                _privacyAgreement = privacyAgreement;
            }
            catch (Exception ex)
            {
                // A failed load is only traced, so PrivacyAgreement stays null and the view shows
                // nothing.
                Mvx.Trace(ex.Message);
            }
        }

        public string PrivacyAgreement => _privacyAgreement;
        /// <summary>
        /// False when no navigation parameter was passed.
        /// </summary>
        public bool IsModal => (ClassParameter != null && ClassParameter.IsModal);

        public ICommand IReadCommand => _iReadCommand ?? (_iReadCommand = new Command(IRead));

        private void IRead()
        {
            Cancel();
        }
    }
}
