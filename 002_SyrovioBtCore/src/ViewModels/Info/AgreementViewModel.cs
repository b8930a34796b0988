/*
 * The agreements the user accepts before the app is used: the privacy agreement and the terms of
 * use can be read from here, and accepting records the "AgreementsAccepted" setting that the main
 * menu checks, then closes the screen.
 */
using System.Windows.Input;
using Plugin.Settings.Abstractions;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.ViewModels.Common;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.ViewModels.Info
{
    public class AgreementViewModel : ConnectionBaseViewModel
    {
        private readonly ISettings _settings;
        private ICommand _iAcceptCommand;
        private ICommand _privacyPolicyCommand;
        private ICommand _termsOfUseCommand;

        public AgreementViewModel(ISettings settings)
        {
            _settings = settings;
            Title = AppResources.Agreements;
        }

        public ICommand IAcceptCommand => _iAcceptCommand ?? (_iAcceptCommand = new Command(async () =>
        {
            _settings.AddOrUpdateValue(SettingsKeys.AgreementsAccepted, true);
            await Cancel();
        }));

        public ICommand PrivacyPolicyCommand => _privacyPolicyCommand ?? (_privacyPolicyCommand = new Command(async () => await ShowViewModel<PrivacyAgreementViewModel>()));

        public ICommand TermsOfUseCommand => _termsOfUseCommand ?? (_termsOfUseCommand = new Command(async () => await ShowViewModel<TermsOfUseViewModel>()));

        public class Parameter : BaseViewModelParameter
        {
            public Parameter(bool isModal) : base(isModal)
            {
            }
        }
    }
}
