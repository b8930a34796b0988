/*
 * Loads the XAML status tiles, which bind to a HomeViewModel context.
 */
using CommunityToolkit.Maui.Converters;
using Syrovio.T4TField.Maui.Pages;

namespace Syrovio.T4TField.Maui.CustomControls;

public partial class NotificationArea : StackLayout
{
	public NotificationArea()
	{
		InitializeComponent();
	}
}
