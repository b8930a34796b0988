/*
 * Content view whose layout is declared in its XAML and compiled at build time; the code only
 * loads that markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syrovio.Bt.Core;  
using Syrovio.Bt.Core.Views.ConfigurationPage;
using Syrovio.Bt.Core.Views.Common.Controls;
using MvvmCross.Forms.Views;

namespace Syrovio.Bt.Core.Views.ConfigurationPage
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ConfigurationBaseView : ContentView
	{
		#region Constructor

		public ConfigurationBaseView()
		{
            // Builds the child controls declared in the XAML; without this call the view stays
            // empty.
            InitializeComponent();
		}

        #endregion
	}
}
