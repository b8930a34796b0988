using System.Globalization;

// ReSharper disable once CheckNamespace
namespace Syrovio.Xamarin.Core.Common.Contracts
{
    public interface ILocalizationInfo
    {
        CultureInfo GetCurrentCultureInfo();
    }
}
