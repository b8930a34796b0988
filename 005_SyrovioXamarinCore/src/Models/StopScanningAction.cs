/*
 * An action with no data that asks for scanning to stop.
 */
namespace Syrovio.Xamarin.Core.Models {
    public class StopScanningAction {
        public StopScanningAction() {
        }
    }
}
