/*
 * Builds a MAUI view from its XAML and binds it to the supplied view model.
 */
using Microsoft.Maui.Controls.Internals;
using Syrovio.T4TField.Maui.Resources;

namespace Syrovio.T4TField.Maui.Pages.Features.SubFeatures
{
	public partial class LuminaireInfoView : ContentView
	{
		public LuminaireInfoView(LuminaireInfoViewModel luminaireInfoViewModel)
		{
			InitializeComponent();
			// Bindings declared in the loaded XAML elements resolve against this view model.
			BindingContext = luminaireInfoViewModel;
		}
	}
}
