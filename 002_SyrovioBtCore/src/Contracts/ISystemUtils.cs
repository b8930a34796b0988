/*
 * Toggles controller sleep prevention and reports the state of location services and of GPS and
 * Bluetooth authorization.
 */
namespace Syrovio.Bt.Core.Contracts
{
    public interface ISystemUtils
    {
        void PreventControllerSleep(bool shouldPrevent);
        bool IsLocationServiceDisabled();
        bool IsGpsAuthorizationGranted();
        bool IsBluetoothAuthorizationGranted();
    }
}
