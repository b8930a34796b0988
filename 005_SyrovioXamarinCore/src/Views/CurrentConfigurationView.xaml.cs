/*
 * Page whose controls come from its XAML, compiled at build time, built on Common.BaseView.
 */
using MvvmCross.Forms.Views;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Xamarin.Core.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CurrentConfigurationView : Common.BaseView
	{
		public CurrentConfigurationView ()
		{
			// Builds the controls declared in the XAML; without this call the page stays empty.
			InitializeComponent ();
		}
	}
}
