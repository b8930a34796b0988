/*
 * Shows the terms of use. The page binds to TermsOfUseViewModel. BaseView calls Start the first
 * time the page appears, and Start reads the embedded HTML for the current language into
 * TermsOfUse.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using LocalizationResourceManager.Maui;
using Syrovio.T4TField.Maui.Resources;
using Syrovio.T4TField.Maui.Utils;
using Syrovio.TFTBackend;

namespace Syrovio.T4TField.Maui.Pages.About.TermsOfUse;

public partial class TermsOfUseView : BaseView
{
    public TermsOfUseView(TermsOfUseViewModel termsOfUseViewModel)
    {
        InitializeComponent();
        BindingContext = termsOfUseViewModel;
    }
}

/// <summary>
/// Shows the terms of use, read from the embedded HTML of the current language.
/// </summary>
public partial class TermsOfUseViewModel : BaseViewModel
{
    private readonly ILocalizationResourceManager _resourceManager;

    /// <summary>
    /// The toolkit generates a public TermsOfUse property from this field that raises change
    /// notification when set.
    /// </summary>
    [ObservableProperty]
    private string termsOfUse;

    public TermsOfUseViewModel(ILocalizationResourceManager resourceManager)
    {
        _resourceManager = resourceManager;
        Title = new LocalizedString(() => AppResources.TermsOfUse ?? "");
    }

    public override void Start()
    {
        base.Start();
        try
        {
            var stream = ResourceUtils.GetLocalizedResourceStream(_resourceManager, "Syrovio.T4TField.Maui.Resources.Static.TermsOfUse.html");
            // When no resource stream is found, TermsOfUse stays null.
            if (stream != null)
            {
                using var reader = new StreamReader(stream);
                TermsOfUse = reader.ReadToEnd();
            }
        }
        catch (Exception ex)
        {
            // A failure to open or read the resource is logged rather than thrown, and the page is
            // left without text.
            Logger.Exception("TermsOfUseViewModel.Start", ex);
        }
    }
}
