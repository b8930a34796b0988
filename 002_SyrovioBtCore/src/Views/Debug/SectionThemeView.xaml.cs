/*
 * Code-behind for a content view whose layout comes from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Bt.Core.Views.Debug
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SectionThemeView : ContentView
    {
        public SectionThemeView()
        {
            // Builds the XAML-declared children; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
