/*
 * Tab view deriving from Common.BaseView whose constructor only builds the layout declared in its
 * XAML markup.
 */
using Syrovio.Xamarin.Core.Controls.Cells;
using Syrovio.Xamarin.Core.Converters;
using Syrovio.Xamarin.Core.Resources;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Xamarin.Core.Views.HomeTabs
{
    public partial class NotificationsTabView : Common.BaseView
    {
        public NotificationsTabView()
        {
            // Named elements from the markup stay null until this returns, so code touching them
            // must follow it.
            InitializeComponent();
        }
    }
}
