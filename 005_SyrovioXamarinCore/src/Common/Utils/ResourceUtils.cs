/*
 * Loads an embedded text resource from this assembly whose name matches either the resource name
 * itself or a name the localization service derives from it. The internal method reads the stream
 * found by the private lookup. A failure or a missing resource becomes an empty string, and
 * failures are logged.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Syrovio.Xamarin.Core.Common.Contracts;
using Syrovio.Xamarin.Core.Common.Services;

namespace Syrovio.Xamarin.Core.Common.Utils
{
    class ResourceUtils
    {
        internal static string GetLocalizedResourceContent(ILocalizationService localizationService, string resourceName)
        {
            var result = string.Empty;
            try
            {
                var stream = GetLocalizedResourceStream(localizationService, resourceName);
                if (stream != null)
                {
                    // Disposing the reader also closes the resource stream.
                    using (var streamReader = new StreamReader(stream))
                    {
                        result = streamReader.ReadToEnd();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Current.Exception(string.Format("Failed loading resources: {0}", resourceName), ex);
            }

            return result;
        }

        static Stream GetLocalizedResourceStream(ILocalizationService localizationService, string resourceName)
        {
            try
            {
                var assembly = typeof(ResourceUtils).GetTypeInfo().Assembly;
                // The service is asked for two candidate names, once with false and once with
                // true. The raw resourceName is a third candidate, and all three are compared with
                // manifest names ignoring case.
                var localizedFileName = localizationService.GetLocalizedFileName(resourceName, false);
                var defaultFileName = localizationService.GetLocalizedFileName(resourceName, true);
                var manifestNames = assembly.GetManifestResourceNames();
                var finalResourceName = manifestNames.FirstOrDefault(x => x.Equals(localizedFileName, StringComparison.OrdinalIgnoreCase)) ??
                                        manifestNames.FirstOrDefault(x => x.Equals(defaultFileName, StringComparison.OrdinalIgnoreCase)) ??
                                        manifestNames.FirstOrDefault(x => x.Equals(resourceName, StringComparison.OrdinalIgnoreCase));
                // A null here leaves the caller returning an empty string.
                return finalResourceName != null ? assembly.GetManifestResourceStream(finalResourceName) : null;
            }
            catch (Exception ex)
            {
                Logger.Current.Exception("GetLocalizedResourceStream", ex);
                return null;
            }
        }
    } 
}
