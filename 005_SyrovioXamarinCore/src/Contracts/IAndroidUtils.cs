/*
 * Platform hook that closes the application on Android.
 */
namespace Syrovio.Xamarin.Core.Contracts
{
    public interface IAndroidUtils
    {
        void CloseApp();
    }
}
