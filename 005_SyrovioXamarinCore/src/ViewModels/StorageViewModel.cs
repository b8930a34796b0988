/*
 * Builds the storage menu: a fixed list of entries that open pages for stored controllers,
 * configurations, projects, commissioning history and reports, plus a test-data entry for test
 * users only. The test-data entry lets the user pick a database action from an action sheet, runs
 * it under an indeterminate progress dialog and reports the outcome in a 2000 ms dialog. The
 * backup command opens the backup page and is created once and cached.
 */
#region

using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Syrovio.Xamarin.Core.Common.Models;
using Syrovio.Xamarin.Core.Common.Services;
using Syrovio.Xamarin.Core.Contracts;
using Syrovio.Xamarin.Core.Extensions;
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.Utils;
using Syrovio.Xamarin.Core.ViewModels.Common;
using Xamarin.Forms;

#endregion

namespace Syrovio.Xamarin.Core.ViewModels
{
    public class StorageViewModel : ConnectionBaseViewModel
    {
        #region Private Fields

        private readonly IUserDialogs _userDialogs;
        private ICommand _startBackUpCommand;

        /// <summary>
        /// Action-sheet labels; the same strings are matched in the switch and shown in the success
        /// dialog, so changing one changes both.
        /// </summary>
        private const string Add5Commissionings = "Generate 5 Commissioning";
        private const string Add5Configurations = "Generate 5 Configurations";
        private const string Add5Controllers = "Generate 5 Controllers";
        private const string AddProjectWith5Controllers = "Generate Project with 5 Controllers";
        private const string CleanAllStorage = "Delete all Data";

        #endregion

        #region Constructor

        public StorageViewModel(IUserDialogs userDialogs, IUserService userService)
        {
            Title = AppResources.Storage;
            _userDialogs = userDialogs;


            // Each ClickItemAction ignores its item argument and navigates to a fixed page; the
            // commissioning-history entry opens its list with IsSelectable set to false.
            StorageItems = new List<ListItemViewModel>()
                           {
                               new ListItemViewModel()
                               {
                                   Name = AppResources.StorageTitleListOfControllers,
                                   Description = AppResources.StorageDescriptionListOfControllers,
                                   ItemIconSource = "deviceslist.png",
                                   ClickItemAction = (ListItemViewModel item) => ShowViewModel<ControllersListViewModel>(),
                               },
                               new ListItemViewModel()
                               {
                                   Name = AppResources.MyConfigurations,
                                   Description = AppResources.ConfigurationsListDescription,
                                   ItemIconSource = "configurations.png",
                                   ClickItemAction = (ListItemViewModel item) => ShowViewModel<ManageConfigurationsViewModel>(),
                               },
                               new ListItemViewModel()
                               {
                                   Name = AppResources.StorageTitleProjects,
                                   Description = AppResources.StorageDescriptionProjects,
                                   ItemIconSource = "group.png",
                                   ClickItemAction = (ListItemViewModel item) => ShowViewModel<ProjectsListViewModel>(),
                               },
                               new ListItemViewModel()
                               {
                                   Name = AppResources.StorageTitleCommissioningHistory,
                                   Description = AppResources.StorageDescriptionCommissioningHistory,
                                   ItemIconSource = "commissioninghistory.png",
                                   ClickItemAction = (ListItemViewModel item) =>
                                       ShowViewModel<CommissioningsListViewModel>(new CommissioningsListViewModel.Parameter(false) { IsSelectable = false }),
                               },
                               new ListItemViewModel(){ Name=AppResources.StorageTitleReporting, Description=AppResources.StorageDescriptionReporting, ItemIconSource = "report.png", ClickItemAction = (ListItemViewModel item) => ShowViewModel<ReportsViewModel>()},    
                           };

            // The generate-data entry is appended last and only for test users; everyone else sees
            // the five entries above.
            if (userService.IsTestUser)
            {
                StorageItems.Add(new ListItemViewModel()
                {
                    Name = AppResources.GenerateDatabaseForTesting,
                    Description = AppResources.GenerateDatabaseDescription,
                    ItemIconSource = "generatedata.png",
                    ClickItemAction = async (ListItemViewModel item) => await GenerateFakeDataAsync(),
                });
            }           
        }

        #endregion

        #region Generate fake data
        
        /// <summary>
        /// The action sheet passes Cancel as the cancel label and the delete-all option as the
        /// destructive one, followed by the four generate options.
        /// </summary>
        private async Task GenerateFakeDataAsync()
        {
            var action = await _userDialogs.ActionSheetAsync("Generate Data", "Cancel", CleanAllStorage, CancellationToken.None, Add5Controllers, Add5Configurations, Add5Commissionings, AddProjectWith5Controllers);
            // Only the Cancel label exits before the progress dialog opens; every other label goes
            // through the switch.
            if (action == "Cancel")
            {
                return;
            }
            try
            {
                var config = new ProgressDialogConfig()
                {
                    Title = "DB operation in progress...",
                    AutoShow = true,
                    IsDeterministic = false
                };

                // Disposing the progress scope closes the dialog before the success or error
                // dialog appears.
                using (_userDialogs.Progress(config))
                {
                    switch (action)
                    {
                        case CleanAllStorage:
                            await DatabaseUtils.ClearDataBaseAsync();
                            break;
                        case Add5Commissionings:
                            // A false result is reported as needing controllers first; this case
                            // returns inside the using block, so no success dialog follows even
                            // when it succeeded.
                            var result = await DatabaseUtils.GenerateCommissionings(5);
                            await Task.Delay(10);
                            if (!result)
                            {
                                await _userDialogs.ShowErrorDialogAsync("Add some Controllers before", 2000);
                            }
                            return;
                        case Add5Configurations:
                            await DatabaseUtils.GenerateConfigurations(5);
                            break;
                        case Add5Controllers:
                            await DatabaseUtils.GenerateControllers(5);
                            break;
                        case AddProjectWith5Controllers:
                            await DatabaseUtils.GenerateProjectWithControllers(5);
                            break;
                    }
                }
                await Task.Delay(10);
                await _userDialogs.ShowSuccessDialogAsync(action, 2000);
            }
            catch (Exception ex)
            {
                // Any failure, including from the clear or generate calls, shows the exception
                // message for 2000 ms and is logged.
                await _userDialogs.ShowErrorDialogAsync(ex.Message, 2000);
                Logger.Current.Exception(nameof(GenerateFakeDataAsync), ex);
            }
        }
        #endregion
        
        #region Properties

        public List<ListItemViewModel> StorageItems { get; }
        
        /// <summary>
        /// Created on first read and reused afterwards; virtual so a subclass can supply its own
        /// command.
        /// </summary>
        public virtual ICommand StartBackUpCommand
        {
            get
            {
                return _startBackUpCommand ?? (_startBackUpCommand = new Command(
                    () => { ShowViewModel<BackUpViewModel>(); }));
            }
        }

        #endregion
    }
}
