/*
 * The About screen: the app's name and version as a small HTML page, and the ways on to the
 * third-party licences and the privacy agreement.
 */
using System.Windows.Input;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.ViewModels.Common;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.ViewModels.Info
{
    public class AboutViewModel : ConnectionBaseViewModel
    {
        private ICommand _goToLicensesCommand;
        private ICommand _goToPrivacyAgreementCommand;

        public AboutViewModel()
        {
            Title = AppResources.About;
        }

        public string AboutPage =>
            $"<html><body><h2>{Utils.Utils.EscapeHtml(AppInfo.ApplicationName)}</h2><p>{Utils.Utils.EscapeHtml(AppInfo.Version)}</p></body></html>";

        public ICommand GoToLicensesCommand => _goToLicensesCommand ?? (_goToLicensesCommand = new Command(async () => await ShowViewModel<LicensesViewModel>()));

        public ICommand GoToPrivacyAgreementCommand => _goToPrivacyAgreementCommand ??
            (_goToPrivacyAgreementCommand = new Command(async () => await ShowViewModel<PrivacyAgreementViewModel>()));
    }
}
