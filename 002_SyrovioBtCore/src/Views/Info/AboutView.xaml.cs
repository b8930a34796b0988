/*
 * Code-behind view, derived from BaseView, that loads its XAML-declared layout when constructed.
 */
using Syrovio.Bt.Core.Views.Common;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.Views.Info
{
    public partial class AboutView : BaseView
    {
        public AboutView()
	    {
            InitializeComponent();
        }
    }
}
