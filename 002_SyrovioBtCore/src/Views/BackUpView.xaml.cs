/*
 * XAML-backed view derived from BaseView whose constructor only loads its markup.
 */
using Syrovio.Bt.Core.Views;
using Syrovio.Bt.Core.Views.Common;

namespace Syrovio.Bt.Core.Views
{
    public partial class BackUpView : BaseView
    {
        public BackUpView()
        {
            // Builds the controls declared in the paired XAML file.
            InitializeComponent();
        }
    }
}
