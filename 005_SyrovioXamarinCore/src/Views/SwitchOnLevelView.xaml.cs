/*
 * Code-behind for a XAML view whose markup is compiled at build time and loaded by the
 * constructor.
 */
namespace Syrovio.Xamarin.Core.Views
{
    using Converters;
    using Controls.Slider;
    using Common;
    using global::Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SwitchOnLevelView : BaseView
    {
        public SwitchOnLevelView()
        {
            // Without this call, the content declared in XAML is never built.
            this.InitializeComponent();
        }
    }
}
