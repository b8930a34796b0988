using MvvmCross.Forms.Views;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Bt.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [XamlFilePath("Views/MasterDetailViewDetail.xaml")]
    public partial class MasterDetailViewDetail : MvxContentPage
    {
        public MasterDetailViewDetail()
        {
            InitializeComponent();
        }
    }
}
