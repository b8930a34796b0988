/*
 * Pairs a culture with its native-language name; Name needs CultureInfo set.
 */
using System.Globalization;

namespace Syrovio.Bt.Core.Models
{
    public class Language
    {
        public string Name => CultureInfo.NativeName;
        public CultureInfo CultureInfo { get; set; }
    }
}
