/*
 * Code-behind for a view whose constructor only loads its paired XAML markup.
 */
using Syrovio.Bt.Core.Views.Common;

namespace Syrovio.Bt.Core.Views
{
    public partial class ProjectView : BaseView
    {
        public ProjectView()
        {
            InitializeComponent();
        }
    }
}
