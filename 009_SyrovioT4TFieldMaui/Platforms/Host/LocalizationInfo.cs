// Stand-in for 009's Android LocalizationInfo (src/Services/LocalizationInfo.cs, out of the build): the phone's locale is
// this machine's user-interface culture (English when it has none); a chosen culture is set on the thread.
using System.Globalization;
using Syrovio.T4TField.Maui.Contracts;

namespace Syrovio.T4TField.Maui.Platforms
{
    public class LocalizationInfo : ILocalizationInfo
    {
        public CultureInfo GetCurrentCultureInfo()
        {
            var cultureName = CultureInfo.CurrentUICulture.Name;
            return string.IsNullOrEmpty(cultureName) ? new CultureInfo("en") : new CultureInfo(cultureName);
        }

        public void SetCultureInfo(CultureInfo cultureInfo)
        {
            Thread.CurrentThread.CurrentCulture = cultureInfo;
            Thread.CurrentThread.CurrentUICulture = cultureInfo;
        }
    }
}
