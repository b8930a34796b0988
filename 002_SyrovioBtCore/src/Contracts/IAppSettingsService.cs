/*
 * Exposes app settings (first-launch and agreement flags, language, favourite device id), plus a
 * ulong token stored and read per controller Guid.
 */
using System;

namespace Syrovio.Bt.Core.Contracts
{
    public interface IAppSettingsService
    {
        bool FirstLaunchValue { get; set; }
        bool TermsOfUseAgreementValue { get; set; }
        bool PrivacyAgreementValue { get; set; }
        string LanguageValue { get; set; }
        string FavoriteDeviceId { get; set; }
        void StoreToken(Guid controllerId, ulong token);
        ulong GetToken(Guid controllerId);
    }
}
