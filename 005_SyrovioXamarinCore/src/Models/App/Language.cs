/*
 * Name reads NativeName from CultureInfo, so CultureInfo must be set first.
 */
namespace Syrovio.Xamarin.Core.Models.App
{
    using System.Globalization;

    public class Language
    {
        public string Name => this.CultureInfo.NativeName;
        public CultureInfo CultureInfo { get; set; }
    }
}
