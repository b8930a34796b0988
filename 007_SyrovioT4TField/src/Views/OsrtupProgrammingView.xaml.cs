/*
 * Code-behind for a page whose markup shows a bound picture, a production file name label and a
 * program button wired to the binding context's command.
 */
using Syrovio.T4TField;
using Syrovio.T4TField.Resources;
using Syrovio.T4TField.Utils;
using SlideOverKit;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.T4TField.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OsrtupProgrammingView : BaseView
    {
        public OsrtupProgrammingView()
        {
            InitializeComponent();
        }
    }
}
