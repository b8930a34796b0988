/*
 * A partial view cell, extending ExpandableViewCell, whose layout is compiled from XAML and whose
 * Permission attribute lists only the Config app type.
 */
namespace Syrovio.Bt.Core.Views.InputDeviceList {
    using Xamarin.Forms.Xaml;

    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    [global::Syrovio.Bt.Core.Utils.Permission(new global::Syrovio.Bt.Core.Contracts.AppType[] {
            global::Syrovio.Bt.Core.Contracts.AppType.Config})]
    public partial class InpDevConf_PbcView : global::Syrovio.Bt.Core.Views.Common.Controls.ExpandableViewCell {
        public InpDevConf_PbcView() {
            // Builds the XAML-declared content; named elements stay unset until this runs.
            this.InitializeComponent();
        }
    }
}
