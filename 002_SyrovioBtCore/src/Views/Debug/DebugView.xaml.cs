/*
 * Code-behind for a XAML debug view that only loads its markup.
 */
namespace Syrovio.Bt.Core.Views.Debug
{
    public partial class DebugView : Common.BaseView
    {
        public DebugView ()
        {
            // Creates the elements declared in the paired XAML file.
            InitializeComponent();
        }
    }
}
