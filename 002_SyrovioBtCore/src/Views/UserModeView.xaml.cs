/*
 * Page code-behind that only loads its compiled XAML layout, inheriting all other behavior from
 * the base view.
 */
using Syrovio.Bt.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Bt.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserModeView: Common.BaseView
    {
        public UserModeView()
        {
            InitializeComponent();
        }
    }
}
