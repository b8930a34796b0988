/*
 * Declares a compiled-XAML list cell built on ExpandableViewCell and tagged with a Permission
 * attribute for the Config app type.
 */
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.Views.Common.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Syrovio.Bt.Core.Views.InputDeviceList
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	[Permission(new[] { Contracts.AppType.Config })]
    public partial class InpDevConf_LsView : ExpandableViewCell
    {
		#region Constructor
		public InpDevConf_LsView ()
        {
            // Builds the XAML-defined content; fields for named markup elements stay unset until
            // this call runs.
            InitializeComponent ();
        }
		#endregion
	}
}
