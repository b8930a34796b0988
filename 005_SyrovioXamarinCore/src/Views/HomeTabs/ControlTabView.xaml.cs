/*
 * Code-behind for a tab view that only loads its XAML-defined layout and defines no logic of its
 * own.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syrovio.Xamarin.Core.ViewModels.HomeTabs;
using Device = Xamarin.Forms.Device;

namespace Syrovio.Xamarin.Core.Views.HomeTabs
{
    public partial class ControlTabView : Common.BaseView
    {
        #region - Public Methods -

        public ControlTabView()
        {
            // Builds the controls declared in the XAML, so they exist before anything uses them.
            InitializeComponent();
        }

        #endregion
    }
}
