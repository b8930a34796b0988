/*
 * Code-behind view whose XAML is compiled at build time; it only loads that markup.
 */
namespace Syrovio.Bt.Core.Views
{
    using Common;

    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TwAndLevelSaveView : BaseView
    {
        public TwAndLevelSaveView()
        {
            // Without this call, the controls declared in the XAML are never created.
            this.InitializeComponent();
        }
    }
}
