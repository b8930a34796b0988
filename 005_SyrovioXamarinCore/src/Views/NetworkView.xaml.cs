/*
 * Code-behind for a view deriving from BaseView; its content comes from its XAML markup, loaded
 * when constructed.
 */
using Xamarin.Forms;
using Syrovio.Xamarin.Core.Controls.Cells;
using Syrovio.Xamarin.Core.Converters;
using Syrovio.Xamarin.Core.Views.Common;
using Syrovio.Xamarin.Core.Resources;

namespace Syrovio.Xamarin.Core.Views
{
    public partial class NetworkView : BaseView
    {
        #region Public constructors
        public NetworkView()
        {
            // Builds the controls declared in the paired XAML; without this call the view stays
            // empty.
            InitializeComponent();
        }
        #endregion

    }
}
