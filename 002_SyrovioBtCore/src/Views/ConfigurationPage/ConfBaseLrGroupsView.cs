/*
 * Defines a Grid-based view whose layout is declared in XAML that is compiled at build time.
 */
namespace Syrovio.Bt.Core.Views.ConfigurationPage
{
	using System.CodeDom.Compiler;
	using System.Runtime.CompilerServices;

	using global::Syrovio.Bt.Core.Resources;
	using global::Syrovio.Bt.Core.Views.Common.Controls;
	using global::Syrovio.Bt.Core.Views.Common.Controls.Cells;

	using Xamarin.Forms;
	using Xamarin.Forms.Internals;
	using Xamarin.Forms.Xaml;

	using BindingExtension = Xamarin.Forms.Xaml.BindingExtension;

	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ConfBaseLrGroupsView : Grid
	{
		public ConfBaseLrGroupsView()
		{
			// Builds the XAML-declared children into this grid; without this call the view stays
			// empty.
			InitializeComponent();
		}
	}
}
