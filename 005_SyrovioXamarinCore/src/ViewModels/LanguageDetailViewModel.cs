/*
 * List item for one language: it shows the language name in upper case and picks a flag image file
 * from the culture name.
 */
using Syrovio.Xamarin.Core.Common.Models;
using Syrovio.Xamarin.Core.ViewModels.Common;
using System;

namespace Syrovio.Xamarin.Core.ViewModels
{
    public class LanguageDetailViewModel : ListItemViewModel
    {
        public LanguageDetailViewModel(Language language, Action<ListItemViewModel> selectItemAction)
            : base(selectItemAction)
        {
            Language = language;
            Name = language.Name.ToUpper();

            // For "de-CH" the lowercase name is "de-ch" and the two characters after the hyphen
            // give "flag_ch.png"; "fr" has no hyphen and gives "flag_fr.png". Fewer than two
            // characters after the hyphen make Substring throw.
            var uiCultureName = Language.CultureInfo.Name.ToLower();
            if (Language.CultureInfo.Name.Contains("-"))
            {
                uiCultureName = uiCultureName.Substring(Language.CultureInfo.Name.IndexOf('-') + 1, 2);
            }

            ItemIconSource = $"flag_{uiCultureName}.png";
        }

        public Language Language { get; private set; }
    }
}
