/*
 * A list cell whose layout is loaded from its paired XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.T4TField.Controls.ListCellView
{
    public partial class BTDeviceCell : ViewCell
    {
        public BTDeviceCell()
        {
            // Builds the views declared in the markup; without it the cell stays empty.
            InitializeComponent();
        }
    }
}
