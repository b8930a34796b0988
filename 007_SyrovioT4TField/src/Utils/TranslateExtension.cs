/*
 * A XAML markup extension that turns its Text key into a translated string, using the localization
 * service resolved from the MvvmCross container when the extension is constructed.
 */
using System;
using MvvmCross;
using Syrovio.T4TField.Contracts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.T4TField.Utils
{
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        private readonly ILocalizationService _localizationService;

        public TranslateExtension()
        {
            _localizationService = Mvx.IoCProvider.Resolve<ILocalizationService>();
        }

        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
            {
                // A missing key gives an empty string and skips the lookup.
                return "";
            }

            return _localizationService.GetString(Text);
        }
    }
}
