/*
 * Report page code-behind; the back button closes the report view model before the base handling
 * runs.
 */
using Syrovio.T4TField.ViewModels;
using Xamarin.Forms.Xaml;

namespace Syrovio.T4TField.Views
{
    public partial class ReportView : HomeBaseView
    {
        public ReportView()
        {
            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            ReportViewModel reportViewModel = (ReportViewModel)BindingContext;
            reportViewModel.Close();

            base.OnBackButtonPressed();
            // Returning true marks the press as handled, whatever the base returned.
            return true;
        }
    }
}
