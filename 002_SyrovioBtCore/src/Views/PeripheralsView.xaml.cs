/*
 * Code-behind for a BaseView subclass whose constructor only loads its XAML-defined layout.
 */
using Syrovio.Bt.Core.Views.Common;

namespace Syrovio.Bt.Core.Views
{
    public partial class PeripheralsView : BaseView
    {
        public PeripheralsView()
        {
            InitializeComponent();
        }
    }
}
