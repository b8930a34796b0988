/*
 * Persisted user settings: a first-launch flag, two agreement flags and the chosen language.
 */
namespace Syrovio.Xamarin.Core.Common.Contracts
{
    public interface IAppSettingsService
    {
        bool FirstLaunchValue { get; set; }
        bool TermsOfUseAgreementValue { get; set; }
        bool PrivacyAgreementValue { get; set; }
        string LanguageValue { get; set; }
    }
}
