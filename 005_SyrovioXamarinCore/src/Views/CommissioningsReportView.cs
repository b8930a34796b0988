/*
 * A BaseView subclass whose constructor only calls InitializeComponent to set up the view.
 */
namespace Syrovio.Xamarin.Core.Views {
    using global::Syrovio.Xamarin.Core.Views.Common;
    
    
    public partial class CommissioningsReportView : BaseView {
        
        public CommissioningsReportView() {
            this.InitializeComponent();
        }
    }
}
