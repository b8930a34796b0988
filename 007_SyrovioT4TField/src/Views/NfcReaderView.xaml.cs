/*
 * Code-behind for the NFC reader page; it only loads the page's XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.T4TField.Views
{
    public partial class NfcReaderView : BaseView
    {
        public NfcReaderView()
        {
            InitializeComponent();
        }
    }
}
