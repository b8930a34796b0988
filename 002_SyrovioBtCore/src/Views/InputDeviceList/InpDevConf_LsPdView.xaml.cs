/*
 * Code-behind for an expandable list cell whose layout lives in XAML, compiled at build time and
 * marked with a Config permission attribute.
 */
#region

using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.Views.Common.Controls;
using Xamarin.Forms.Xaml;

#endregion

namespace Syrovio.Bt.Core.Views.InputDeviceList
{
    [Permission(Contracts.AppType.Config)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InpDevConf_LsPdView : ExpandableViewCell
    {
        public InpDevConf_LsPdView()
        {
            // Builds the controls declared in the matching XAML; named elements stay null until
            // this call runs.
            InitializeComponent();
        }
    }
}
