/*
 * Defines an expandable Xamarin.Forms view cell, compiled from XAML and tagged with a Permission
 * attribute for the Config app type.
 */
using Syrovio.Bt.Core.Utils;
namespace Syrovio.Bt.Core.Views.InputDeviceList
{ 
   [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
   [global::Syrovio.Bt.Core.Utils.Permission(global::Syrovio.Bt.Core.Contracts.AppType.Config)]
	public partial class InpDevConf_PdView :global::Syrovio.Bt.Core.Views.Common.Controls.ExpandableViewCell
	{
	public InpDevConf_PdView ()
	{
		// Builds the controls declared in the XAML markup, so named elements exist only after this
		// call.
		InitializeComponent ();
	}
	}
}
