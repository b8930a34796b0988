/*
 * Code-behind for a XAML page built on BaseView, with XAML compiled at build time; it adds no
 * behavior of its own.
 */
using MvvmCross;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Services;
using Syrovio.Bt.Core.Views.Common;
using Xamarin.Forms.Xaml;

namespace Syrovio.Bt.Core.Views.HomeTabs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectConfigurationView_ToBeDeleted : BaseView
    {
        public SelectConfigurationView_ToBeDeleted()
        {
            // Builds the controls declared in the XAML, so they exist only after this call.
            InitializeComponent();
        }
    }
}
