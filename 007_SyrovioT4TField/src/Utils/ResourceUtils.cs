 /*
  * Opens a localized resource embedded in this assembly by trying three names in turn: the
  * current-language file name, the English file name, then the name exactly as given. Any
  * exception is logged and gives null, as does finding none of the three.
  */
 using System;
 using System.IO;
 using System.Reflection;
 using Syrovio.T4TField.Contracts;
 using Syrovio.TFTBackend;

 namespace Syrovio.T4TField.Utils
 {
     internal class ResourceUtils
     {
         internal static Stream GetLocalizedResourceStream(ILocalizationService localizationService, string resourceName)
         {
             try
             {
                 Assembly assembly = typeof(ResourceUtils).GetTypeInfo().Assembly;
                 Stream stream = assembly.GetManifestResourceStream(localizationService.GetLocalizedFileName(resourceName));

                 // If we can't find a localized file we use the english default.
                 if (stream == null)
                     stream = assembly.GetManifestResourceStream(localizationService.GetLocalizedFileName(resourceName, true));

                 // As a last resort the bare name is used; for example "help.html" is tried after
                 // both "help_de.html" and "help_en.html" are missing.
                 if (stream == null)
                     stream = assembly.GetManifestResourceStream(resourceName);

                 return stream;
             }
             catch (Exception ex)
             {
                 Logger.Exception($"GetLocalizedResourceStream", ex); ;
             }
             return null;
         }
     }
 }
