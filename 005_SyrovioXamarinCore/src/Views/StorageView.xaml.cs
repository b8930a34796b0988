/*
 * Code-behind for a compiled XAML page derived from BaseView; its constructor only loads the
 * markup-defined layout.
 */
using Syrovio.Xamarin.Core.Controls;
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.Views.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Xamarin.Core.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StorageView : BaseView
    {
        public StorageView()
        {
            // Builds the XAML-declared controls; named elements stay null until this runs.
            InitializeComponent();
           
        }
    }
}
