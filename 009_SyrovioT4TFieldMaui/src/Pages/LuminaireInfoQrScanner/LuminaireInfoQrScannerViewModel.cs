/*
 * Supplies the QR scanning page's view model, adding only a localized title to
 * ConnectionBaseViewModel, whose start-up logic it runs unchanged.
 */
using CommunityToolkit.Mvvm.Input;
using Syrovio.T4TField.Maui.Contracts;
using Syrovio.T4TField.Maui.Resources;
using Microsoft.Maui.Storage;
using LocalizationResourceManager.Maui;

namespace Syrovio.T4TField.Maui.Pages.LuminaireInfoQrScanner;

public class LuminaireInfoQrScannerViewModel : ConnectionBaseViewModel
{
    public LuminaireInfoQrScannerViewModel(IPreferences settings, IInfoUtils infoUtils, ILocalizationResourceManager resourceManager) : base(settings, infoUtils, resourceManager)
    {
        // The lambda defers the resource lookup, and a null resource becomes an empty title.
        base.Title = new LocalizedString(() => AppResources.F_GetQR ?? string.Empty);
    }

    public override void Start()
    {
        base.Start();
    }
}
