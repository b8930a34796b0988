// Stand-in for 001/003 Shared/Common/Services/LocalizationInfo (the phone's locale, Java.Util.Locale.Default): this
// machine's user-interface culture, English when it has none.
using System;
using System.Globalization;
using Syrovio.Bt.Core.Contracts;

namespace FormsHost.Bt
{
    public class LocalizationInfo : ILocalizationInfo
    {
        public CultureInfo GetCurrentCultureInfo()
        {
            var cultureName = CultureInfo.CurrentUICulture.Name;
            try
            {
                return string.IsNullOrEmpty(cultureName) ? new CultureInfo("en") : new CultureInfo(cultureName);
            }
            catch (Exception)
            {
                return new CultureInfo("en");
            }
        }
    }
}
