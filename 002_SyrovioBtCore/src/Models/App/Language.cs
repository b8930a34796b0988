/*
 * Pairs a culture with its name, written in that culture's own language.
 */
using System.Globalization;

namespace Syrovio.Bt.Core.Models.App
{
    public class Language
    {
        public string Name => CultureInfo.NativeName;
        public CultureInfo CultureInfo { get; set; }
    }
}
