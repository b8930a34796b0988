/*
 * Code-behind for the start page; it only loads the XAML layout.
 */
using Syrovio.T4TField.Maui.Pages;
using Syrovio.T4TField.Maui.Pages.BasicHome;

namespace Syrovio.T4TField.Maui;

public partial class MainPage : BaseView
{
	public MainPage()
	{
		InitializeComponent();
	}
}
