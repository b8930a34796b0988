/*
 * Content page whose XAML is compiled and loaded in its constructor; it adds no logic of its own.
 */
using MvvmCross.Forms.Views;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Bt.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MasterDetailViewDetail : MvxContentPage
    {
        public MasterDetailViewDetail()
        {
            InitializeComponent();
        }
    }
}
