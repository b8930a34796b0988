/*
 * Code-behind for a XAML page that derives from BaseView; its constructor only builds the page
 * from its markup, which the XamlCompilation attribute compiles at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syrovio.Xamarin.Core.Views.Common;
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.Converters;
using Syrovio.Xamarin.Core.Controls.Cells;
using Syrovio.Xamarin.Core.ViewModels;
using Syrovio.Xamarin.Core.Models;
using MvvmCross.Platform;

namespace Syrovio.Xamarin.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddControllerToNetworkView : BaseView
    {
        public AddControllerToNetworkView()
        {
            // Creates the elements declared in the paired XAML, so any constructor code that uses
            // named elements must come after this call.
            InitializeComponent();
        }
    }
}
