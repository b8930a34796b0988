/*
 * List cell showing the bound Name beside a right-arrow image.
 */
namespace Syrovio.T4TField.Maui.Controls.ListCell
{
    public partial class BTDeviceCell : ViewCell
    {
        public BTDeviceCell()
        {
            InitializeComponent();
        }
    }
}
