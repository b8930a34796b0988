/*
 * Builds a compiled XAML test page that loads its markup, then drops its icon when running on
 * Android.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Xamarin.Core.Views.Testing
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainTestView : Common.BaseView
    {
        public MainTestView()
        {
            this.InitializeComponent();

            // Clearing after InitializeComponent means this overrides any icon the markup sets.
            if (Device.RuntimePlatform == "Android")
                this.Icon = null;
        }
    }
}
