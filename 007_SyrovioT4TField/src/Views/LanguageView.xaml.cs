/*
 * Code-behind for the language page; it only loads the page's XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.T4TField.Views
{
    public partial class LanguageView : BaseView
    {
        public LanguageView()
        {
            this.InitializeComponent();
        }
    }
}
