// Stand-in for LocalizationResourceManager.Maui (ILocalizationResourceManager).
using System.Globalization;

namespace LocalizationResourceManager.Maui
{
    /// <summary>Looks texts up in the app's resources in the current culture, and changes that culture.</summary>
    public interface ILocalizationResourceManager
    {
        /// <summary>The culture texts are looked up in; setting it changes the UI culture and updates every <see cref="LocalizedString"/>.</summary>
        CultureInfo CurrentCulture { get; set; }

        /// <summary>The text of <paramref name="text"/> in the current culture.</summary>
        string this[string text] { get; }
    }
}
