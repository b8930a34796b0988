/*
 * Loads an embedded resource in the current language, trying a language-suffixed name first and
 * falling back to the plain name, so callers get one stream for whichever translation exists.
 */
using System;
using System.IO;
using System.Reflection;
using LocalizationResourceManager.Maui;
using Syrovio.TFTBackend;

namespace Syrovio.T4TField.Maui.Utils;

internal class ResourceUtils
{
	internal static Stream GetLocalizedResourceStream(ILocalizationResourceManager resourceManager, string resourceName)
	{
        try
        {
            var currentCultureName = resourceManager.CurrentCulture.Name;

            // The region is dropped, so for culture "de-AT" a resource "help.txt" is looked up as
            // "help_de.txt".
            if (currentCultureName.Contains("-"))
            {
                currentCultureName = currentCultureName.Substring(0, 2);
            }
            var localizedResourceName = Path.ChangeExtension(resourceName, null) + "_" 
                                        + currentCultureName + Path.GetExtension(resourceName);
            var assembly = typeof(ResourceUtils).GetTypeInfo().Assembly;
            var resourceStream = assembly.GetManifestResourceStream(localizedResourceName);
            if (resourceStream == null)
            {
                // If neither name exists, null is returned; only an exception yields Stream.Null.
                resourceStream = assembly.GetManifestResourceStream(resourceName);
            }

            return resourceStream;
        }
        catch (Exception ex)
        {
            Logger.Exception(nameof(GetLocalizedResourceStream), ex);
            return Stream.Null;
        }
	}
}
