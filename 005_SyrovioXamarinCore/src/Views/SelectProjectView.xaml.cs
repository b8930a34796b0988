/*
 * Partial view class whose constructor loads the layout declared in its XAML markup.
 */
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.Views
{
    public partial class SelectProjectView
    {
        public SelectProjectView()
        {
            InitializeComponent();
        }
    }
}
