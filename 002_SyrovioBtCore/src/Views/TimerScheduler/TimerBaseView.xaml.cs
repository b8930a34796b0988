/*
 * A Xamarin.Forms Grid whose children are declared in its XAML, which is compiled at build time.
 */
namespace Syrovio.Bt.Core.Views.TimerScheduler {
    [global::Xamarin.Forms.Xaml.XamlCompilation(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class TimerBaseView : global::Xamarin.Forms.Grid {
        public TimerBaseView() {
            // Builds the XAML-declared layout, so it must run before any code uses those children.
            this.InitializeComponent();
        }
    }
}
