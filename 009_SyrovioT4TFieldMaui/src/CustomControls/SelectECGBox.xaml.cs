/*
 * Grid-based control whose children and layout are declared in XAML markup.
 */
using Microsoft.Maui.Controls;

namespace Syrovio.T4TField.Maui.CustomControls;

public partial class SelectECGBox : Grid
{
	public SelectECGBox()
	{
		// Builds the markup-declared children; without this call the grid stays empty.
		InitializeComponent();
	}
}
