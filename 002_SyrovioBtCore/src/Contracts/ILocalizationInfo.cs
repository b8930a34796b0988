/*
 * Returns the current CultureInfo for use in localization.
 */
using System.Globalization;

namespace Syrovio.Bt.Core.Contracts
{
    public interface ILocalizationInfo
    {
        CultureInfo GetCurrentCultureInfo();
    }
}
