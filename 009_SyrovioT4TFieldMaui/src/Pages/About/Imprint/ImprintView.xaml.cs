/*
 * Builds the HTML shown in the about page's WebView. The view model reads an embedded HTML
 * resource picked for the current language by the resource manager, fills in the app version and
 * logo file name, and publishes the result through the generated ImprintPage property that the
 * page binds to. The view only sets the injected view model as its binding context.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using LocalizationResourceManager.Maui;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.ApplicationModel;
using Syrovio.T4TField.Maui.Contracts;
using Syrovio.T4TField.Maui.Utils;
using Syrovio.T4TField.Maui.Resources;
using Syrovio.TFTBackend;

namespace Syrovio.T4TField.Maui.Pages.About.Imprint;

public partial class ImprintView : BaseView
{
    public ImprintView(ImprintViewModel imprintViewModel)
    {
        InitializeComponent();

        BindingContext = imprintViewModel;
    }
}

public partial class ImprintViewModel : ConnectionBaseViewModel
{
    private readonly IAppInfo _appInfo;

    [ObservableProperty]
    public string imprintPage;

    public ImprintViewModel(ILocalizationResourceManager resourceManager, Microsoft.Maui.Storage.IPreferences settings, IInfoUtils infoUtils, IAppInfo appInfo)
        : base(settings, infoUtils, resourceManager)
    {
        _appInfo = appInfo;

        // The lambda lets the title be read again from resources when the language changes, and
        // the null fallback keeps it a string.
        Title = new LocalizedString(() => AppResources.F_ImprintTxt ?? "");

        // Start runs from the constructor, so the page text is filled before the view binds to it.
        Start();
    }

    public override void Start()
    {
        base.Start();

        try
        {
            string html = string.Empty;

            var resourceImprint = "Syrovio.T4TField.Maui.Resources.Static.AboutInfo.html";
            // The lookup may return null, and the check below then skips reading.
            var stream = ResourceUtils.GetLocalizedResourceStream(_resourceManager, resourceImprint);

            if (stream != null)
            {
                using (StreamReader reader = new StreamReader(stream))
                {
                    html = reader.ReadToEnd();
                }
            }

            var _imprintIconSrc = "calvarix.png";

            // Example: with app version 1.2.3, "#versionnr#" becomes "v1.2.3", and "#icon#"
            // becomes the logo file name.
            ImprintPage = html.Replace("#versionnr#", $"v{_appInfo.Version}").Replace("#icon#", _imprintIconSrc);
        }
        catch (Exception ex)
        {
            // Any failure while reading or substituting is logged, and ImprintPage keeps its
            // previous value.
            Logger.Exception("Start", ex);
        }
    }
}
