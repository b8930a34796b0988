/*
 * Partial view class based on BaseView whose constructor only loads its markup-defined content
 * through InitializeComponent.
 */
using Syrovio.Bt.Core.Views.Common;

namespace Syrovio.Bt.Core.Views.ConfigurationWizard
{
    public partial class SelectControllerTypeView : BaseView
    {

        public SelectControllerTypeView()
        {
            InitializeComponent();
        }

    }

}
