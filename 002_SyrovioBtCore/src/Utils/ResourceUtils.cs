/*
 * Reads text resources embedded in this assembly, picking a name that fits the user's language.
 * GetLocalizedResourceContent gets a stream from GetLocalizedResourceStream and reads it whole
 * into a string. Both methods log any exception and return an empty result instead of throwing, so
 * a missing or broken resource yields an empty string.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Helpers;

namespace Syrovio.Bt.Core.Utils
{
    internal class ResourceUtils
    {
        #region Static Methods

        /// <summary>
        /// Gets the localized resource content.
        /// </summary>
        /// <param name="localizationService">The localization service.</param>
        /// <param name="resourceName">Name of the resource.</param>
        internal static string GetLocalizedResourceContent(ILocalizationService localizationService, string resourceName)
        {
            // Stays empty when no resource matches or reading fails, so callers never receive
            // null.
            string output = string.Empty;

            // open the file
            try
            {
                Stream resourceStream = GetLocalizedResourceStream(localizationService, resourceName);

                if (resourceStream != null)
                {
                    // Disposing the reader also closes the manifest resource stream it wraps.
                    using (StreamReader filereader = new StreamReader(resourceStream))
                    {
                        output = filereader.ReadToEnd();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Current.Exception("Failed loading resources: " + resourceName, ex);
            }

            return output;
        }

        /// <summary>
        /// Gets the localized resource stream.
        /// </summary>
        /// <param name="localizationService">The localization service.</param>
        /// <param name="resourceName">Name of the resource.</param>
        private static Stream GetLocalizedResourceStream(ILocalizationService localizationService, string resourceName)
        {
            // set stream values, including finding resource name, assembly, and a stream
            try
            {
                // Resources are looked up in the assembly that holds ResourceUtils, so the text
                // files must be embedded there.
                var assembly = typeof(ResourceUtils).GetTypeInfo().Assembly;
                string localizedFileName = localizationService.GetLocalizedFileName(resourceName, false);
                string defaultFileName = localizationService.GetLocalizedFileName(resourceName, true);

                // Candidates are tried in order, ignoring case: the localized name first, then the
                // default name, then the bare name.
                string[] manifestNames = assembly.GetManifestResourceNames();
                string manifest = new[] { localizedFileName, defaultFileName, resourceName }
                    .Select(n => manifestNames.FirstOrDefault(x => x.Equals(n, StringComparison.OrdinalIgnoreCase)))
                    .FirstOrDefault(x => x != null);
                return manifest == null ? null : assembly.GetManifestResourceStream(manifest);
            }
            catch (Exception ex)
            {
                Logger.Current.Exception("GetLocalizedResourceStream", ex);
                return null;
            }
        }

        #endregion
    }
}
