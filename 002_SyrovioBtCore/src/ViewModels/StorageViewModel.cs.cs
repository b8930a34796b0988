/*
 * Builds the storage menu. Five fixed entries open list views for controllers, configurations,
 * projects, commissioning history and reports. A final entry generates or deletes test data in the
 * local database: it shows an action sheet, runs the chosen DatabaseUtils call under an
 * indeterminate progress dialog, then reports success or the error message. StartBackUpCommand is
 * created once and reused.
 */
using System.Collections.Generic;
using System.Windows.Input;
using System.Threading.Tasks;
using System;
using Syrovio.Bt.Core.ViewModels.Common;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Resources;
using Acr.UserDialogs;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.Extensions;
using System.Threading;

namespace Syrovio.Bt.Core.ViewModels
{
    public class StorageViewModel : ConnectionBaseViewModel
    {
        private ICommand _startBackUpCommand;

        /// <summary>
        /// These strings are both the action-sheet button texts and the switch case labels, so the
        /// text shown and the text matched are the same constant.
        /// </summary>
        private const String Add5Commissionings = "Generate 5 Commissioning";
        private const String Add5Configurations = "Generate 5 Configurations";
        private const String Add5Controllers = "Generate 5 Controllers";
        private const String AddProjectWith5Controllers = "Generate Project with 5 Controllers";
        private const String CleanAllStorage = "Delete all Data";


        public StorageViewModel(IUserService userService)
        {
            Title = AppResources.Storage;
            StorageItems = new List<ListItemViewModel>
            {
                new ListItemViewModel {
                    Name = AppResources.StorageTitleListOfControllers,
                    Description = AppResources.StorageDescriptionListOfControllers,
                    ItemIconSource = "deviceslist.png",
                    ClickItemAction = async item =>
                    {
                        await ShowViewModel<ControllersListViewModel>();
                    }
                },
                new ListItemViewModel {
                    Name = AppResources.MyConfigurations,
                    Description = AppResources.ConfigurationsListDescription,
                    ItemIconSource = "configurations.png",
                    ClickItemAction = async item =>
                    {
                        await ShowViewModel<ManageConfigurationsViewModel>();
                    }
                },
                new ListItemViewModel {
                    Name = AppResources.StorageTitleProjects,
                    Description = AppResources.StorageDescriptionProjects,
                    ItemIconSource = "group.png",
                    ClickItemAction = async item =>
                    {
                        await ShowViewModel<ProjectsListViewModel>();
                    }
                },
                new ListItemViewModel {
                    Name = AppResources.StorageTitleCommissioningHistory,
                    Description = AppResources.StorageDescriptionCommissioningHistory,
                    ItemIconSource = "commissioninghistory.png",
                    ClickItemAction = async item =>
                    {
                        // Opens the history for browsing only, since IsSelectable is false.
                        await ShowViewModel<CommissioningsListViewModel>(new CommissioningsListViewModel.Parameter(false){IsSelectable = false});
                    }
                },
                new ListItemViewModel {
                    Name = AppResources.StorageTitleReporting,
                    Description = AppResources.StorageDescriptionReporting,
                    ItemIconSource = "report.png",
                    ClickItemAction = async item =>
                    {
                        await ShowViewModel<ReportsViewModel>();
                    }
                },
            };

            // Added after the initializer list, so this entry always comes last.
            StorageItems.Add(new ListItemViewModel
            {
                Name = AppResources.GenerateDatabaseForTesting,
                Description = AppResources.GenerateDatabaseDescription,
                ItemIconSource = "generatedata.png",
                ClickItemAction = async item =>
                {
                    await GenerateFakeDataAsync();
                }
            });
        }
        private async Task GenerateFakeDataAsync()
        {
            // CleanAllStorage is passed in the destructive-button position and the other four are
            // normal choices. Only the literal "Cancel" result returns early.
            string action = await UserDialogs.ActionSheetAsync("Generate Data", "Cancel", CleanAllStorage, CancellationToken.None, Add5Controllers, Add5Configurations, Add5Commissionings, AddProjectWith5Controllers);
            if (action == "Cancel")
                return;
            try
            {
                // The progress dialog is indeterminate and shows itself. It is disposed at the end
                // of the using block, before the success dialog appears.
                var config = new Acr.UserDialogs.ProgressDialogConfig()
                {
                    Title = "DB operation in progress...",
                    AutoShow = true,
                    IsDeterministic = false
                };
                using (var progress = UserDialogs.Progress(config))
                {
                    switch (action)
                    {
                        case CleanAllStorage:
                            await DatabaseUtils.ClearDataBaseAsync();
                            break;
                        case Add5Commissionings:
                            // A false result shows an error and returns from inside the using
                            // block. The success dialog is skipped, and the progress dialog is
                            // still disposed.
                            bool result = await DatabaseUtils.GenerateCommissionings(5);
                            await Task.Delay(10);
                            if (!result)
                                await UserDialogs.ShowErrorDialogAsync("Add some Controllers before");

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
                // The success text is the chosen label, for example "Generate 5 Controllers".
                await UserDialogs.ShowSuccessDialogAsync(action);
            }
            catch (Exception ex)
            {
                // Any failure from the calls in the block is shown with its message and logged.
                await UserDialogs.ShowErrorDialogAsync(ex.Message);
                Logger.Current.Exception("GenerateFakeDataAsync", ex);
            }
        }
        public List<ListItemViewModel> StorageItems { get; }

        public virtual ICommand StartBackUpCommand
        {
            // Created on first read and reused afterwards. The task returned by ShowViewModel is
            // not awaited.
            get { return _startBackUpCommand ?? (_startBackUpCommand = new Xamarin.Forms.Command(() => ShowViewModel<BackUpViewModel>())); }
        }

    }
}
