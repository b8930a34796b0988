namespace Syrovio.Bt.Core.Views.EcgList {
    /// <summary>
    ///EcgListItemView
    /// </summary>
    public partial class EcgListItemView : global::Xamarin.Forms.Grid {
        
        public EcgListItemView() {
            InitializeComponent();
        }
    }
}
