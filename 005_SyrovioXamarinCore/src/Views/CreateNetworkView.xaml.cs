/*
 * Code-behind view whose constructor builds its XAML-declared layout.
 */
namespace Syrovio.Xamarin.Core.Views
{
    public partial class CreateNetworkView : Syrovio.Xamarin.Core.Views.Common.BaseView
    {
        
        public CreateNetworkView()
        {
            // Named elements from the markup exist only after this call.
            this.InitializeComponent();
        }
    }
}
