/*
 * Shows a fixed list of three report entries, each with a name, a description and an icon. Tapping
 * an entry creates a new parameter object for the matching report view model and navigates to it.
 * The last parameter for each report is kept in a field.
 */
using System.Collections.Generic;
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.ViewModels.Common;

namespace Syrovio.Xamarin.Core.ViewModels
{
    public class ReportsViewModel : ConnectionBaseViewModel
    {
        /// <summary>
        /// Each field is replaced with a new parameter every time its report entry is tapped.
        /// </summary>
        private PasswordsReportViewModel.Parameter _passwordsReport;
        private CommissioningsReportViewModel.Parameter _commissioningsReport;
        private ControllerStatusReportViewModel.Parameter _ControllerStatusReport;

        public ReportsViewModel()
        {
            Title = AppResources.Reports;

            // The items are built once in the constructor, with no model object, and each one gets
            // the click handler for its own report.
            ReportItems = new List<ListItemViewModel> {
                new ListItemViewModel(null, ClickReportPasswordsAction) {
                    Name = AppResources.ReportPasswords,
                    Description = AppResources.ReportPasswordsDescription,
                    ItemIconSource = "reportpasswords.png"
                },
                new ListItemViewModel(null, ClickReportCommissioningsAction) {
                    Name = AppResources.ReportCommissionings,
                    Description = AppResources.ReportCommissioningsDescription,
                    ItemIconSource = "reportcommissionings.png"
                },
                new ListItemViewModel(null, ClickReportControllerStatusAction) {
                    Name = AppResources.ReportControllerStatus,
                    Description = AppResources.ReportControllerStatusDescription,
                    ItemIconSource = "reportdevicestatus.png"
                }
            };
        }

        /// <summary>
        /// Each tap starts from a new parameter, so no parameter object from an earlier tap is
        /// reused.
        /// </summary>
        private void ClickReportPasswordsAction(ListItemViewModel obj)
        {
            _passwordsReport = new PasswordsReportViewModel.Parameter(false);
            this.ShowViewModel<PasswordsReportViewModel>(_passwordsReport);
        }

        private void ClickReportCommissioningsAction(ListItemViewModel listItemViewModel)
        {
            _commissioningsReport = new CommissioningsReportViewModel.Parameter(false);
            this.ShowViewModel<CommissioningsReportViewModel>(_commissioningsReport);
        }

        private void ClickReportControllerStatusAction(ListItemViewModel listItemViewModel)
        {
            _ControllerStatusReport = new ControllerStatusReportViewModel.Parameter(false);
            this.ShowViewModel<ControllerStatusReportViewModel>(_ControllerStatusReport);
        }

        public List<ListItemViewModel> ReportItems { get; private set; }
    }
}
