using Syrovio.Bt.Core.Views.Common;

namespace Syrovio.Bt.Core.Views
{
    /// <summary>
    /// Provides required graphical user interface so that user can select a project from available list
    /// </summary>
    public partial class SelectProjectView : BaseView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SelectProjectView"/> class
        /// </summary>
        public SelectProjectView()
        {
            this.InitializeComponent();
        }
    }
}
