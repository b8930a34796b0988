/*
 * Turns the Java default locale into a .NET culture, falling back to neutral English.
 */
using Syrovio.Bt.Core.Contracts;
using System.Globalization;

namespace Syrovio.Bt.Core.Shared.Common.Services
{
    public class LocalizationInfo : ILocalizationInfo
    {
        public CultureInfo GetCurrentCultureInfo()
        {
            // Java gives names like en_US while .NET expects en-US. Any name the CultureInfo
            // constructor rejects ends in the catch below and yields "en".
            string cultureName = Java.Util.Locale.Default.ToString().Replace("_", "-");
            try
            {
                return new CultureInfo(cultureName);
            }
            catch (System.Exception)
            {
                return new CultureInfo("en");
            }
        }
    }
}
