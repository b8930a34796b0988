using System;
using System.Globalization;
using Syrovio.Xamarin.Core.Common.Contracts;

namespace Syrovio.Xamarin.Core.Shared.Common.Services
{
    public class LocalizationInfo : ILocalizationInfo
    {
        public CultureInfo GetCurrentCultureInfo()
        {
            // A Java locale string such as "en_US" becomes "en-US"; if .NET has no culture for the
            // result, the catch falls back to "en".
            var localizationInfo = Java.Util.Locale.Default.ToString().Replace("_", "-");
            try
            {
                return new CultureInfo(localizationInfo);
            }
            catch (Exception)
            {
                return new CultureInfo("en");
            }
        }
    }
}
