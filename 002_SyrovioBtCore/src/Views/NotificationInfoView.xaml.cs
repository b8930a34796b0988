/*
 * Code-behind for a XAML-defined BaseView that only loads its markup.
 */
using Syrovio.Bt.Core.Views.Common;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Bt.Core.Views
{
    public partial class NotificationInfoView : BaseView
    {
        public NotificationInfoView()
        {
            // Named XAML elements stay null until this call.
            InitializeComponent();
        }
    }
}
