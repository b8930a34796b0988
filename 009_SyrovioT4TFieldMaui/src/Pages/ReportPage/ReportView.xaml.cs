/*
 * Builds the report page from its XAML and binds it to the given view model.
 */
namespace Syrovio.T4TField.Maui.Pages.ReportPage;

public partial class ReportView : BaseView
{
    public ReportView(ReportViewModel reportViewModel)
    {
        InitializeComponent();
        BindingContext = reportViewModel;
    }
}
