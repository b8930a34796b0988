/*
 * Pairs a CultureInfo with a display name taken from its NativeName; reading Name while
 * CultureInfo is null throws.
 */
using System.Globalization;

namespace Syrovio.Xamarin.Core.Common.Models
{
    public class Language
    {
        public string Name
        {
            get
            {
                return CultureInfo.NativeName;
            }
        }

        public CultureInfo CultureInfo { get; set; }
    }
}
