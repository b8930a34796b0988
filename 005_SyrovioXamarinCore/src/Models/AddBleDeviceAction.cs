/*
 * An action that carries only the display text for a new BLE device.
 */
namespace Syrovio.Xamarin.Core.Models {
    public class AddBleDeviceAction {
        public string Text { get; set; }
    }
}
