/*
 * Code-behind for a BaseView page whose constructor only loads the controls declared in its XAML
 * markup.
 */
using Syrovio.Bt.Core.Views.Common;
using Xamarin.Forms.Xaml;

namespace Syrovio.Bt.Core.Views
{
    public partial class ErrorsFilterListView : BaseView
    {
        public ErrorsFilterListView()
        {
            InitializeComponent();
        }
    }
}
