/*
 * Shows a fixed menu of three reports: passwords, commissionings and controller status. Picking an
 * entry builds a new parameter object and navigates to the matching report view model through
 * ShowViewModel.
 */
using System.Collections.Generic;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.ViewModels.Common;
using Syrovio.Bt.Core.ViewModels.Items;

namespace Syrovio.Bt.Core.ViewModels
{
    public class ReportsViewModel : ConnectionBaseViewModel
    {
        
        public ReportsViewModel()
        {
            Title = AppResources.Reports;
            // Each entry pairs a localized name and description with an icon file and a click
            // handler. The list is built once here and exposed through ReportItems, whose setter
            // is private.
            ReportItems = new List<ListItemViewModel>
            {
                new ListItemViewModel(null, ClickReportPasswordsAction)
                {
                    Name = AppResources.ReportPasswords,
                    Description = AppResources.ReportPasswordsDescription,
                    ItemIconSource = "reportpasswords.png"
                },
                new ListItemViewModel(null, ClickReportCommissioningsAction)
                {
                    Name = AppResources.ReportCommissionings,
                    Description = AppResources.ReportCommissioningsDescription,
                    ItemIconSource = "reportcommissionings.png"
                },
                new ListItemViewModel(null, ClickReportControllerStatusAction)
                {
                    Name = AppResources.ReportControllerStatus,
                    Description = AppResources.ReportControllerStatusDescription,
                    ItemIconSource = "reportdevicestatus.png"
                }
            };
        }

        /// <summary>
        /// Holds the parameter from the most recent passwords-report click. Each click replaces it
        /// with a new instance built with false before navigating.
        /// </summary>
        private PasswordsReportViewModel.Parameter _passwordsReport = null;
        private void ClickReportPasswordsAction(ListItemViewModel obj)
        {
            _passwordsReport = new PasswordsReportViewModel.Parameter(false);
            ShowViewModel<PasswordsReportViewModel>(_passwordsReport);
        }

        /// <summary>
        /// Same pattern for commissionings: the parameter is replaced on every click and passed
        /// straight to ShowViewModel.
        /// </summary>
        private CommissioningsReportViewModel.Parameter _commissioningsReport = null;
        private void ClickReportCommissioningsAction(ListItemViewModel listItemViewModel)
        {
            _commissioningsReport = new CommissioningsReportViewModel.Parameter(false);
            ShowViewModel<CommissioningsReportViewModel>(_commissioningsReport);
        }

        /// <summary>
        /// Same pattern for controller status, whose list entry uses the reportdevicestatus.png
        /// icon.
        /// </summary>
        private ControllerStatusReportViewModel.Parameter _ControllerStatusReport = null;
        private void ClickReportControllerStatusAction(ListItemViewModel listItemViewModel)
        {
            _ControllerStatusReport = new ControllerStatusReportViewModel.Parameter(false);
            ShowViewModel<ControllerStatusReportViewModel>(_ControllerStatusReport);
        }
        
        public List<ListItemViewModel> ReportItems { get; private set; }
    }
}
