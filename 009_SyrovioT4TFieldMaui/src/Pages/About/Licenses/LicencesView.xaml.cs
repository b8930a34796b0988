/*
 * Reads the localized third-party licence HTML from an embedded resource into an observable
 * string, which the page's web view shows through an HTML source converter. The view model fills
 * the text in its constructor by way of Start, after the base class's start work. The view only
 * takes it as its binding context.
 */
using Syrovio.T4TField.Maui.Converters;

namespace Syrovio.T4TField.Maui.Pages.About.Licenses
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LicencesView : BaseView
    {
        public LicencesView(LicencesViewModel licencesViewModel)
        {
            InitializeComponent();
            BindingContext = licencesViewModel;
        }
    }

    public partial class LicencesViewModel : ConnectionBaseViewModel
    {
        [ObservableProperty]
        public string thirdPartyLicences;

        /// <summary>
        /// The parameters arrive in a different order from the base constructor's, and are passed
        /// on in the base's order.
        /// </summary>
        public LicencesViewModel(ILocalizationResourceManager resourceManager, IPreferences settings, IInfoUtils infoUtils) : base(settings, infoUtils, resourceManager)
        {
            Title = new LocalizedString(() => AppResources.Licenses ?? "");
            Start();
        }

        public override void Start()
        {
            base.Start();
            try
            {
                string resourcePath = "Syrovio.T4TField.Maui.Resources.Static.LicenseInfo.html";
                var stream = Syrovio.T4TField.Maui.Utils.ResourceUtils.GetLocalizedResourceStream(_resourceManager, resourcePath);
                string documentation = string.Empty;

                // A null stream leaves the text empty, so the web view shows a blank page.
                if (stream != null)
                {
                    using (var reader = new System.IO.StreamReader(stream))
                    {
                        documentation = reader.ReadToEnd();

                    }
                }

                ThirdPartyLicences = documentation;

            }
            catch (Exception ex)
            {
                Syrovio.TFTBackend.Logger.Exception(nameof(Start), ex);
            }
        }
    }
}
