/*
 * An action with no data that asks for scanning to start.
 */
namespace Syrovio.Xamarin.Core.Models {
    public class StartScanningAction {
        public StartScanningAction() {
        }
    }
}
