/*
 * Describes the running app: its variant, its version string and its name.
 */
namespace Syrovio.Xamarin.Core.Common.Contracts
{
    public interface IAppInfo
    {
        AppType AppType { get; }
        string Version { get; }
        string ApplicationName { get; }
    }
}
