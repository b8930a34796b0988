/*
 * Platform checks for location services and for GPS and Bluetooth authorization, plus a
 * PreventControllerSleep switch.
 */
namespace Syrovio.Xamarin.Core.Common.Contracts
{
    public interface ISystemUtils
    {
        void PreventControllerSleep(bool shouldPrevent);

        bool IsLocationServiceDisabled();

        bool IsGpsAuthorizationGranted();

        bool IsBluetoothAuthorizationGranted();
    }
}
