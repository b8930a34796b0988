/*
 * Code-behind for a Xamarin.Forms content view whose whole layout is declared in its XAML,
 * compiled at build time by the XamlCompilation attribute.
 */
using Syrovio.Bt.Core.Views.Common.Controls;
using Syrovio.Bt.Core.Views.Common.Controls.Cells;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Bt.Core.Views.ConfigurationPage
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfBaseRtcView : ContentView
    {
        #region [Ctor]
        /// <summary>
        /// Default constructor
        /// </summary>
        public ConfBaseRtcView()
        {
            // Builds the controls declared in the XAML; named elements stay null until this runs,
            // so any later setup must follow it.
            InitializeComponent();
        }
        #endregion
    }
}
