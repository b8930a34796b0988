/*
 * Code-behind for a XAML page built on the shared base view, loading its compiled markup when
 * constructed.
 */
using Syrovio.Bt.Core.Views.Common.Controls;
using Syrovio.Bt.Core.Views.Common.Controls.Cells;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Bt.Core.Views
{
    /// <summary>
    /// Language view.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LanguageView : Common.BaseView
    {
        public LanguageView()
        {
            // Builds the controls declared in XAML; named elements stay null until this returns.
            InitializeComponent();
        }
    }
}
