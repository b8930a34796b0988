/*
 * Registers the app's pages, popups and view models with the MAUI dependency-injection container
 * through an extension method on MauiAppBuilder, called while the app is being built. Transient
 * registrations give a new instance on every resolve. Singleton registrations share one instance
 * for the app's lifetime, so a singleton page or view model keeps its state across navigations.
 * Popup views are paired with their view models through the CommunityToolkit.Maui
 * AddTransientPopup helper, so both are created fresh for each popup.
 */
using Microsoft.Extensions.DependencyInjection;
using CommunityToolkit.Maui;
using Syrovio.T4TField.Maui;
using Syrovio.T4TField.Maui.Controls.ListCell;
using Syrovio.T4TField.Maui.Pages.About;
using Syrovio.T4TField.Maui.Pages.BasicHome;
using Syrovio.T4TField.Maui.Pages;
using Syrovio.T4TField.Maui.Pages.ChangeLanguage;
using Syrovio.T4TField.Maui.Pages.OsrtupProgramming;
using Syrovio.T4TField.Maui.Pages.CopyPasteConfiguration;
using Syrovio.T4TField.Maui.Pages.LuminaireInfoQrScanner;
using Syrovio.T4TField.Maui.Pages.PositionGuide;
using Syrovio.T4TField.Maui.Pages.QrCodeScanner;
using Syrovio.T4TField.Maui.Pages.SearchingBTDevice;
using Syrovio.T4TField.Maui.Pages.Features;
using Syrovio.T4TField.Maui.Pages.Protection;
using Syrovio.T4TField.Maui.Pages.OnlineService;
using Syrovio.T4TField.Maui.Pages.Liability;
using Syrovio.T4TField.Maui.Pages.AddNewService;
using Syrovio.T4TField.Maui.Pages.SelectOstrup;
using Syrovio.T4TField.Maui.Pages.EnableNfc;
using Syrovio.T4TField.Maui.Pages.ProgrammingInterface;
using Syrovio.T4TField.Maui.Pages.ReportPage;
using Syrovio.T4TField.Maui.Pages.Features.SubFeatures;
using Syrovio.T4TField.Maui.Pages.About.Privacy;
using Syrovio.T4TField.Maui.Pages.About.TermsOfUse;
using Syrovio.T4TField.Maui.Pages.About.Licenses;
using Syrovio.T4TField.Maui.Pages.About.Imprint;

namespace Syrovio.T4TField.Maui.Pages
{
    /// <summary>
    /// Must stay static and non-generic so that the 'this MauiAppBuilder' parameter makes the
    /// method an extension.
    /// </summary>
    public static class  MauiComponentRegister
    {
        public  static void MauiComponentRegisterExtension(this MauiAppBuilder builder)
        {
            // Each call resolves a new home view model; together with BasicHomeView being
            // transient, every home page built by MainFlyoutPage.SetDetailPage gets fresh state.
            builder.Services.AddTransient<BasicHomeViewModel>();
            // ConnectionBaseViewModel is one shared instance, so any state it holds is seen by
            // every consumer.
            builder.Services.AddSingleton<ConnectionBaseViewModel>();
            builder.Services.AddTransient<HomeViewModel>();
            builder.Services.AddTransient<AboutViewModel>();
            builder.Services.AddTransient<AboutView>();
            // BaseView is registered as a singleton, so resolving it directly always returns the
            // same instance.
            builder.Services.AddSingleton<BaseView>();
            builder.Services.AddTransient<LanguageViewModel>();
            builder.Services.AddTransient<LanguageView>();
            // MainFlyoutPage resolves this each time it rebuilds the detail page, so it must stay
            // transient to yield a new page per call.
            builder.Services.AddTransient<BasicHomeView>();
            builder.Services.AddTransient<SearchingBTDeviceViewModel>();
            builder.Services.AddTransient<SearchingBTDeviceView>();
            // The copy-paste configuration and report pages and their view models are singletons,
            // so anything entered or loaded there survives leaving and reopening the page.
            builder.Services.AddSingleton<CopyPasteConfigurationViewModel>();
            builder.Services.AddSingleton<CopyPasteConfigurationView>();
            builder.Services.AddSingleton<ReportViewModel>();
            builder.Services.AddSingleton<ReportView>();
            builder.Services.AddTransient<QrCodeScannerView>();
            builder.Services.AddTransient<QrCodeScannerViewModel>();
            builder.Services.AddTransient<PrivacyAgreementViewModel>();
            builder.Services.AddTransient<PrivacyAgreementView>();
            builder.Services.AddTransient<TermsOfUseViewModel>();
            builder.Services.AddTransient<TermsOfUseView>();
            builder.Services.AddTransient<LicencesViewModel>();
            builder.Services.AddTransient<LicencesView>();
            builder.Services.AddTransient<ImprintViewModel>();
            builder.Services.AddTransient<ImprintView>();
            // Popups go through AddTransientPopup rather than AddTransient, which registers the
            // view together with its view model so the toolkit's popup service can create them as
            // a pair.
            builder.Services.AddTransientPopup<ProgrammingView, ProgrammingViewModel>();
            builder.Services.AddTransientPopup<AddNewServiceCodeView, AddNewServiceCodeViewModel>();
            builder.Services.AddTransientPopup<ConstantLumenPopupView, ConstantLumenPopupViewModel>();
            builder.Services.AddTransientPopup<PowerOnDelayPopupView, PowerOnDelayPopupViewModel>();
            builder.Services.AddTransient<ProtectionViewModel>();
            builder.Services.AddTransient<ProtectionView>();
            builder.Services.AddTransient<FeaturesCarouselViewModel>();
            builder.Services.AddTransient<FeaturesCarouselView>();
            builder.Services.AddTransient<AstroDimAstroBasedViewModel>();
            builder.Services.AddTransient<AstroDimAstroBasedView>();
            builder.Services.AddTransient<AstroDimViewModel>();
            builder.Services.AddTransient<AstroDimView>();
            builder.Services.AddTransient<PowerOnDelayViewModel>();
            builder.Services.AddTransient<PowerOnDelayView>();
            builder.Services.AddTransient<DimmingTimeViewModel>();
            builder.Services.AddTransient<DimmingTimeView>();
            builder.Services.AddTransient<AstroDimInformationViewModel>();
            builder.Services.AddTransient<AstroDimInformationView>();
            builder.Services.AddTransient<ConstantLumenViewModel>();
            builder.Services.AddTransient<ConstantLumenView>();
            builder.Services.AddTransient<LuminaireInfoViewModel>();
            builder.Services.AddTransient<LuminaireInfoView>();
            builder.Services.AddTransient<TuningFactorViewModel>();
            builder.Services.AddTransient<TuningFactorView>();
            // The tuning-factor popup is registered with plain AddTransient, not
            // AddTransientPopup, so the view and its view model are not paired through the popup
            // helper.
            builder.Services.AddTransient<TuningFactorPopupView>();
            builder.Services.AddTransient<TuningFactorPopupViewModel>();
            // BaseFeatureViewModel and EnableNFCViewModel are singletons and keep their state for
            // the whole app run.
            builder.Services.AddSingleton<BaseFeatureViewModel>();
            builder.Services.AddSingleton<EnableNFCViewModel>();
            builder.Services.AddTransient<OnlineServiceManagerView>();
            builder.Services.AddTransient<OnlineServiceManagerViewModel>();
            builder.Services.AddTransient<PositioningGuideView>();
            builder.Services.AddTransient<PositioningGuideViewModel>();
            // The liability page and its view model are singletons; MainFlyoutPage navigates to
            // LiabilityView by type, and the same instance comes back each time it is resolved
            // here.
            builder.Services.AddSingleton<LiabilityView>();
            builder.Services.AddSingleton<LiabilityViewModel>();
            builder.Services.AddTransient<OnlineServicesView>();
            builder.Services.AddTransient<OnlineServicesViewModel>();
            builder.Services.AddTransient<AstroModeCellView>();
            // The select and programming pages and their view models are singletons as well, so
            // their state carries over between visits.
            builder.Services.AddSingleton<SelectOstrupView>();
            builder.Services.AddSingleton<SelectOstrupViewModel>();
            builder.Services.AddTransient<EnableNfcView>();
            builder.Services.AddTransient<EnableNfcViewModel>();
            builder.Services.AddTransient<LuminaireInforQrScannerView>();
            builder.Services.AddTransient<LuminaireInfoQrScannerViewModel>();
            builder.Services.AddSingleton<OsrtupProgrammingView>();
            builder.Services.AddSingleton<OsrtupProgrammingViewModel>();
            // EcgDeviceViewModel is registered without a view and shared app-wide.
            builder.Services.AddSingleton<EcgDeviceViewModel>();
        }
    }
}
