/*
 * Code-behind for a tab view whose XAML is compiled at build time; it only loads that markup onto
 * the shared base view.
 */
using Syrovio.Bt.Core.ViewModels.HomeTabs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Syrovio.Bt.Core.Views.HomeTabs
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class NotificationsTabView : Common.BaseView
	{

        public NotificationsTabView()
        {
            // Creates the controls declared in the paired XAML; without this call the view stays
            // empty.
            InitializeComponent();
        }
    }
}
