/*
 * Defines a XAML-compiled page that inherits the shared base view and adds nothing beyond loading
 * its markup-defined layout.
 */
using Syrovio.Xamarin.Core.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Xamarin.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BackUpView : Views.Common.BaseView
    {
        #region Constructors

        public BackUpView ()
        {
            // Builds the controls declared in the paired XAML, so named elements stay null until
            // this call runs.
            InitializeComponent();
        }

        #endregion Constructors
    }
}
