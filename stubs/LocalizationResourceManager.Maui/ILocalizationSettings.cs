// Stand-in for LocalizationResourceManager.Maui (the settings UseLocalizationResourceManager hands on).
using System.Resources;

namespace LocalizationResourceManager.Maui
{
    /// <summary>Where the texts are looked up.</summary>
    public interface ILocalizationSettings
    {
        /// <summary>Adds a resource manager to look texts up in.</summary>
        ILocalizationSettings AddResource(ResourceManager resource);
    }
}
