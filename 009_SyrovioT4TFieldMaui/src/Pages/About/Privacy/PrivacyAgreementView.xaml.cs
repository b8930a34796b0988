/*
 * Reads the localized privacy agreement HTML from an embedded resource into an observable string,
 * which the page's web view shows through an HTML source converter. The view model loads the text
 * in its own constructor by way of Start, and the view only sets it as its binding context.
 */
using Syrovio.T4TField.Maui.Converters;

namespace Syrovio.T4TField.Maui.Pages.About.Privacy
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrivacyAgreementView : BaseView
    {
        public PrivacyAgreementView(PrivacyAgreementViewModel privacyAgreementViewModel)
        {
            InitializeComponent();
            BindingContext = privacyAgreementViewModel;
        }
    }

    public partial class PrivacyAgreementViewModel : ConnectionBaseViewModel
    {
        [ObservableProperty]
        public string privacyAgreement;

        /// <summary>
        /// Start is called here, so the text is already set when the view binds to this object.
        /// </summary>
        public PrivacyAgreementViewModel(IPreferences settings, IInfoUtils infoUtils, ILocalizationResourceManager resourceManager) : base(settings, infoUtils, resourceManager)
        {
            Title = new LocalizedString(() => AppResources.PrivacyAgreement ?? "");
            Start();
        }

        public override void Start()
        {
            base.Start();
            try
            {
                string resourcePath = "Syrovio.T4TField.Maui.Resources.Static.PrivacyAgreement.html";
                var stream = Syrovio.T4TField.Maui.Utils.ResourceUtils.GetLocalizedResourceStream(_resourceManager, resourcePath);
                string documentation = string.Empty;

                // If no resource is found, the text stays empty and the web view stays blank.
                if (stream != null)
                {
                    using (var reader = new System.IO.StreamReader(stream))
                    {
                        documentation = reader.ReadToEnd();

                    }
                }

                PrivacyAgreement = documentation;

            }
            catch (Exception ex)
            {
                // A failure is logged, and the property keeps its earlier value.
                Syrovio.TFTBackend.Logger.Exception(nameof(Start), ex);
            }
        }
    }
}
