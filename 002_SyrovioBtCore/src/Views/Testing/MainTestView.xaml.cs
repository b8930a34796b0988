/*
 * Builds the test page from its markup and, on Android only, clears the page icon afterwards.
 */
using Syrovio.Bt.Core.Views.Common;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace Syrovio.Bt.Core.Views.Testing
{
    public partial class MainTestView : BaseView
    {
        public MainTestView()
        {
            InitializeComponent();
            // This runs after InitializeComponent, so any icon set in the markup is overwritten
            // with null; other platforms keep it.
            if (Device.RuntimePlatform == Device.Android)
            {
                IconImageSource = default(ImageSource);
            }
        }
    }
}
