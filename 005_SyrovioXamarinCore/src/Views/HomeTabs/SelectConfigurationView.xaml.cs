/*
 * Code-behind view on Common.BaseView whose constructor only loads its XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Xamarin.Core.Views.HomeTabs
{
    public partial class SelectConfigurationView : Common.BaseView
    {
        public SelectConfigurationView()
        {
            InitializeComponent();
        }
    }
}
