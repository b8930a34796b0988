/*
 * Backs the scenes tab by filling SceneList with user scenes from the scene data store and
 * controller scenes read from the active controller, and by offering rename,
 * update-to-current-levels and delete actions through an action sheet. Loading runs in
 * RefreshSceneListAsync, which the constructor starts when a controller is active and which reruns
 * whenever OnActiveControllerConnectionStateChangedAsync is called. A one-slot semaphore keeps two
 * refreshes from interleaving their Clear and Add calls. Scenes created elsewhere arrive through
 * the event aggregator and are merged in OnSceneCreated. Each action goes through a user variant
 * that persists to the data store or a controller variant that talks to the controller, while
 * shared helpers change the SceneViewModel in place.
 */
#region

using System.Linq;
using MvvmCross.Platform;
using Syrovio.Xamarin.Core.Commands;
using Syrovio.Xamarin.Core.Contracts.Persistence;
using Syrovio.Xamarin.Core.Messages.CurrentController;
using Syrovio.Xamarin.Core.ViewModels.Common;

#endregion

namespace Syrovio.Xamarin.Core.ViewModels.HomeTabViewModels
{
    /// <summary>
    /// Methods and property setter responsible for the mvvm-pattern
    /// </summary>
    public class ScenesTabViewModel : ConnectionBaseViewModel
    {
        /// <summary>
        /// Loads, saves, removes and looks up user scenes by controller id; resolved once in the
        /// constructor from the Mvx container.
        /// </summary>
        private readonly ISceneDataStore _sceneDataStore;
        /// <summary>
        /// Lets only one RefreshSceneListAsync run at a time, so later calls wait instead of
        /// clearing and filling SceneList concurrently; it is released in that method's finally
        /// block even when loading throws.
        /// </summary>
        private readonly System.Threading.SemaphoreSlim _refreshLock = new System.Threading.SemaphoreSlim(1, 1);
        private bool _isSceneListRefreshing;

        public override string Title => Resources.AppResources.Scenes;

        /// <summary>
        /// RefreshSceneListCommand sets this back to false after its one-second delay, and the
        /// setter raises a change only when the value flips.
        /// </summary>
        public bool IsSceneListRefreshing
        {
            get => _isSceneListRefreshing;
            set
            {
                if (_isSceneListRefreshing == value)
                {
                    return;
                }
                _isSceneListRefreshing = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Computed from the base class, so bindings learn of changes only through the explicit
        /// RaisePropertyChanged after each connection-state change.
        /// </summary>
        public bool IsOffline => IsCurrentControllerOffline;

        /// <summary>
        /// True only when the controller is not offline and the list is empty, so an offline
        /// controller never counts as having no scenes; since it is computed, each place that
        /// changes SceneList raises it by hand.
        /// </summary>
        public bool NoScenesAvailable => !IsOffline && SceneList.Count == 0;
        
        // ReSharper disable InconsistentNaming
        public System.Windows.Input.ICommand GoToControllersListCommand { get; }
        public System.Windows.Input.ICommand GoToControlTabCommand { get; }
        public System.Windows.Input.ICommand ApplySceneCommand { get; }
        public System.Windows.Input.ICommand SceneLongPressCommand { get; }
        public System.Windows.Input.ICommand ShowSceneContextActionsCommand { get; }
        public System.Windows.Input.ICommand RefreshSceneListCommand { get; }
        // ReSharper restore InconsistentNaming

        public System.Collections.Generic.IList<SceneViewModel> SceneList { get; } =
            new ObservableCollectionEx<SceneViewModel>();

        public ScenesTabViewModel()
        {
            _sceneDataStore = Mvx.Resolve<ISceneDataStore>();
            // Scenes created elsewhere in the app reach this tab through SceneCreatedEvent and are
            // merged by OnSceneCreated rather than by a full reload.
            EventAggregator.Subscribe<Events.SceneCreatedEvent, Models.App.Scene>(OnSceneCreated);
            ((System.Collections.Specialized.INotifyCollectionChanged)SceneList).CollectionChanged += OnSceneCollectionChanged;

            // Waits one second, clears IsSceneListRefreshing and raises a change for SceneList,
            // leaving the list contents as they are; loading from the store or controller happens
            // in RefreshSceneListAsync.
            RefreshSceneListCommand = new global::Xamarin.Forms.Command(async () =>
            {
                Core.Common.Services.Logger.Current.Error(">>>>> On RefreshSceneListCommand <<<<<");

                await System.Threading.Tasks.Task.Delay(System.TimeSpan.FromSeconds(1));

                IsSceneListRefreshing = false;

                RaisePropertyChanged(() => SceneList);
            });

            // Mvx.IocConstruct builds the command with its constructor dependencies resolved from
            // the container.
            ApplySceneCommand = Mvx.IocConstruct<ApplySceneCommand>();

            SceneLongPressCommand = new global::Xamarin.Forms.Command<SceneViewModel>(scene =>
            {
                Core.Common.Services.Logger.Current.Error($">>>>> On SceneLongPress: {scene?.Name} <<<<<");
            });

            ShowSceneContextActionsCommand = new global::Xamarin.Forms.Command<SceneViewModel>(scene =>
            {
                Core.Common.Services.Logger.Current.Error(
                    $">>>>> On ShowSceneContextActions: {scene?.Name} <<<<<");

                // Controller scenes get actions that go to the controller, user scenes get actions
                // that go to the data store; both use the same sheet from ShowSceneOptions.
                if (scene.IsControllerScene)
                {
                    ControllerSceneOptions(scene);
                }
                else
                {
                    UserSceneOptions(scene);
                }
            });

            // With no active controller the list stays empty until a connection-state change
            // triggers a refresh; the task is not awaited, so the constructor returns while
            // loading continues.
            if (ActiveController != null)
            {
                RefreshSceneListAsync();
            }

            GoToControllersListCommand = new global::Xamarin.Forms.Command(() =>
            {
                ShowAsCleanViewModel<AvailableControllerListViewModel>();
            });

            GoToControlTabCommand = new global::Xamarin.Forms.Command(() =>
            {
                ShowAsRootViewModel<HomeViewModel>();
            });
        }

        private void OnSceneCreated(Models.App.Scene scene)
        {
            // A scene counts as already present only when name, controller id and controller-scene
            // flag all match, so a user scene and a controller scene with the same name remain two
            // rows.
            var existingSceneViewModel = SceneList.FirstOrDefault(s => s.Name == scene.Name
                                                                       && s.Scene.ControllerId == scene.ControllerId && s.IsControllerScene == scene.IsControllerScene);

            // replace scene if it exists
            if (existingSceneViewModel != null)
            {
                // Only the levels are copied onto the existing row, which keeps its own Scene
                // instance; RaiseAllPropertiesChanged then refreshes every binding on that row.
                existingSceneViewModel.TwLevel = scene.TwLevel;
                existingSceneViewModel.LightLevel = scene.LightLevel;
                existingSceneViewModel.RaiseAllPropertiesChanged();
            }
            else
            {
                var hasBeenAdded = false;
                var sceneViewModel = CreateSceneViewModel(scene);

                // Controller scenes are always presented at the end of the list
                if (Config.IsUserApp)
                {
                    // Example: with rows [User A, User B, Controller X] the loop stops at index 2
                    // and inserts there, giving [User A, User B, New, Controller X].
                    for (var index = 0; index < SceneList.Count; index++)
                    {
                        if (SceneList[index].IsControllerScene)
                        {
                            SceneList.Insert(index, sceneViewModel);
                            hasBeenAdded = true;
                            break;
                        }
                    }
                }

                    // Reached outside the user app, or when no controller scene is in the list
                    // yet; for example [A, B] becomes [A, B, New].
                    if (!hasBeenAdded)
                {
                    SceneList.Add(sceneViewModel);
                }
                

                RaisePropertyChanged(() => NoScenesAvailable);
            }
        }

        private SceneViewModel CreateSceneViewModel(Models.App.Scene scene)
        {
            // Every row gets this view model's select and click handlers, passed on to
            // ListItemViewModel.
            return new SceneViewModel(scene, SelectItemAction, ClickItemAction);
        }

        private void ClickItemAction(ListItemViewModel listItemViewModel)
        {
        }

        private void SelectItemAction(ListItemViewModel listItemViewModel)
        {
        }

        private void OnSceneCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Only membership changes are republished as SceneCollectionChangedEvent; Replace and
            // Move notifications are not forwarded.
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add ||
                e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove ||
                e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
            {
                EventAggregator.Publish<Events.SceneCollectionChangedEvent>();
            }
        }

        /// <summary>
        /// Base handling runs first, then the list is rebuilt for the new state and IsOffline is
        /// raised, since it is computed and bindings would otherwise keep the old value; the method
        /// is async void, so nothing can await it.
        /// </summary>
        protected override async void OnActiveControllerConnectionStateChangedAsync(ControllerConnectionStateMessage controllerConnectionStateMessage)
        {
            base.OnActiveControllerConnectionStateChangedAsync(controllerConnectionStateMessage);
            await RefreshSceneListAsync();
            RaisePropertyChanged(() => IsOffline);
        }

        /// <summary>
        /// Rebuilds SceneList under _refreshLock according to CurrentDeviceState, showing an error
        /// dialog instead of throwing when loading fails.
        /// </summary>
        private async System.Threading.Tasks.Task RefreshSceneListAsync()
        {
            await _refreshLock.WaitAsync();
            IsBusy = true;
            
            try
            {
                // Clearing first makes every refresh rebuild from scratch, and with the lock held
                // no other refresh adds rows in between.
                SceneList.Clear();
                switch (CurrentDeviceState)
                {
                    // Demo state shows only user scenes from the data store.
                    case Contracts.ControllerState.Demo:
                        await LoadUserScenes();
                        break;
                    case Contracts.ControllerState.Online:
                        // When online, the control app loads user scenes first and every app type
                        // then loads controller scenes, so controller rows follow user rows, the
                        // same order OnSceneCreated keeps.
                        if (AppInfo.AppType == Core.Common.Contracts.AppType.Control)
                        {
                            await LoadUserScenes();
                        }

                            await LoadControllerScenes();
                        break;
                    // Offline leaves the cleared list empty, and NoScenesAvailable stays false
                    // because IsOffline is true.
                    case Contracts.ControllerState.Offline:
                        break;
                    default:
                        // An unknown state is thrown here and handled by the catch below like any
                        // other load failure.
                        throw new System.ArgumentOutOfRangeException();
                }
            }
            catch (System.Exception ex)
            {
                // Exceptions rethrown by LoadUserScenes and LoadControllerScenes end here; rows
                // added before the failure stay in the list.
                Core.Common.Services.Logger.Current.Exception("RefreshSceneListAsync", ex);
                await Extensions.Extensions.ShowErrorDialogAsync(
                    UserDialogs,
                    Resources.AppResources.ErrorWhileLoadingTheScenes, 2000);
            }
            finally
            {
                // Done in finally so a failed load neither leaves the busy flag set nor blocks
                // later refreshes on the semaphore.
                IsBusy = false;
                _refreshLock.Release();
            }

            // Raised after the lock is released, once the list holds its final contents for this
            // refresh.
            RaisePropertyChanged(() => NoScenesAvailable);
        }

        private async System.Threading.Tasks.Task LoadUserScenes()
        {
            try
            {
                // Loads every stored scene for the active controller's id; the rethrow below lets
                // RefreshSceneListAsync show the error.
                var userScenes = await _sceneDataStore.LoadAllAsync(ActiveController.Id);

                foreach (var scene in userScenes)
                {
                    SceneList.Add(CreateSceneViewModel(scene));
                }
            }
            catch (System.Exception ex)
            {
                Core.Common.Services.Logger.Current.Exception("LoadUserScenes", ex);
                throw;
            }
        }

        private void UserSceneOptions(SceneViewModel sceneViewModel)
        {
            ShowSceneOptions(sceneViewModel, RenameUserScene, UpdateUserSceneToCurrentState, DeleteUserScene);
        }

        private void ControllerSceneOptions(SceneViewModel sceneViewModel)
        {
            ShowSceneOptions(sceneViewModel, RenameControllerScene, UpdateControllerSceneToCurrentState,
                DeleteControllerScene);
        }

        /// <summary>
        /// Builds an action sheet with Rename and Update options, a destructive Delete and Cancel,
        /// each bound to the given delegate for this one row.
        /// </summary>
        private void ShowSceneOptions(SceneViewModel sceneViewModel,
            System.Func<SceneViewModel, System.Threading.Tasks.Task> renameScene,
            System.Func<SceneViewModel, System.Threading.Tasks.Task> updateScene,
            System.Func<SceneViewModel, System.Threading.Tasks.Task> deleteScene)
        {
            var config = new Acr.UserDialogs.ActionSheetConfig
            {
                Title = Resources.AppResources.Options,
                Cancel = new Acr.UserDialogs.ActionSheetOption(Resources.AppResources.Cancel),
                Options = new System.Collections.Generic.List<Acr.UserDialogs.ActionSheetOption>
                {
                    new Acr.UserDialogs.ActionSheetOption(Resources.AppResources.Rename, async () =>
                    {
                        await renameScene.Invoke(sceneViewModel);
                    }),
                    new Acr.UserDialogs.ActionSheetOption(Resources.AppResources.UpdateSceneValues, async () =>
                    {
                        await updateScene.Invoke(sceneViewModel);
                    })
                },
                Destructive = new Acr.UserDialogs.ActionSheetOption(Resources.AppResources.Delete, async () =>
                {
                    await deleteScene.Invoke(sceneViewModel);
                })
            };

            // The sheet is shown without awaiting; the chosen option's lambda then runs the
            // matching action and discards any result, such as the bool from a rename.
            UserDialogs.ActionSheet(config);
        }

        private async System.Threading.Tasks.Task DeleteUserScene(SceneViewModel sceneViewModel)
        {
            try
            {
                if (sceneViewModel == null)
                {
                    return;
                }

                // The store removal comes first, so if it throws, the row stays in the list and
                // the error dialog is shown.
                await _sceneDataStore.RemoveAsync(sceneViewModel.Scene);
                DeleteScene(sceneViewModel);
            }
            catch (System.Exception ex)
            {
                Core.Common.Services.Logger.Current.Exception("DeleteUserScene", ex);

                Extensions.Extensions.ShowErrorDialogAsync(UserDialogs,
                    Resources.AppResources.ErrorWhileTryingToDeleteAUserScene, 2000);
            }
        }

        private async System.Threading.Tasks.Task DeleteControllerScene(SceneViewModel sceneViewModel)
        {
            try
            {
                if (sceneViewModel == null)
                {
                    return;
                }

                // The row is removed from the list before the controller is asked to delete the
                // scene by its Index, so a throwing controller call is reported by the dialog with
                // the row already gone.
                DeleteScene(sceneViewModel);
                await ActiveController.DeleteSceneAsync(sceneViewModel.Scene.Index);
            }
            catch (System.Exception ex)
            {
                Core.Common.Services.Logger.Current.Exception("DeleteControllerScene", ex);

                Extensions.Extensions.ShowErrorDialogAsync(UserDialogs,
                    Resources.AppResources.ErrorWhileTryingToDeleteAScene, 2000);
            }
        }

        /// <summary>
        /// Shared by both delete paths; NoScenesAvailable is raised because removing the last row
        /// makes it true.
        /// </summary>
        private void DeleteScene(SceneViewModel sceneViewModel)
        {
            SceneList.Remove(sceneViewModel);
            RaisePropertyChanged(() => NoScenesAvailable);
        }

        /// <summary>
        /// Reads the current levels into the row, then saves the whole Scene to the data store; any
        /// failure in either step ends in one error dialog.
        /// </summary>
        private async System.Threading.Tasks.Task UpdateUserSceneToCurrentState(SceneViewModel sceneViewModel)
        {
            if (sceneViewModel == null)
            {
                return;
            }
            try
            {
                await UpdateSceneToCurrentStateAsync(sceneViewModel);
                await _sceneDataStore.SaveOrUpdateAsync(sceneViewModel.Scene);
            }
            catch (System.Exception ex)
            {
                Core.Common.Services.Logger.Current.Exception(
                    $"UpdateUserSceneToCurrentState {Resources.AppResources.ErrorDuringUpdatingUserScene}", ex);

                await Extensions.Extensions.ShowErrorDialogAsync(UserDialogs,
                    Resources.AppResources.ErrorDuringUpdatingUserScene, 2000);
            }
        }

        private async System.Threading.Tasks.Task UpdateControllerSceneToCurrentState(SceneViewModel sceneViewModel)
        {
            if (sceneViewModel == null)
            {
                return;
            }
            try
            {
                await UpdateSceneToCurrentStateAsync(sceneViewModel);
                // Sends the updated Scene to the controller; if reading the levels failed, this
                // call is skipped and the dialog is shown instead.
                await ActiveController.UpdateSceneInControllerAsync(sceneViewModel.Scene);
            }
            catch (System.Exception ex)
            {
                Core.Common.Services.Logger.Current.Exception(
                    $"UpdateControllerSceneToCurrentState {Resources.AppResources.ErrorDuringUpdatingUserScene}", ex);

                await Extensions.Extensions.ShowErrorDialogAsync(UserDialogs,
                    Resources.AppResources.ErrorDuringUpdatingUserScene, 2000);
            }
        }

        private async System.Threading.Tasks.Task UpdateSceneToCurrentStateAsync(SceneViewModel sceneViewModel)
        {
            try
            {
                // When SupportsTunnableWhite is true, both levels come from one read; otherwise
                // only a light level is read and TwLevel is set to 0.
                if (ActiveController.SupportsTunnableWhite)
                {
                    var levelsData = await ActiveController.Levels.GetAsync();
                    sceneViewModel.LightLevel = levelsData.LightLevel;
                    sceneViewModel.TwLevel = levelsData.TwLevel;
                }
                else
                {
                    var lightLevel = await ActiveController.LightLevel.GetAsync();
                    sceneViewModel.LightLevel = lightLevel;
                    sceneViewModel.TwLevel = 0;
                }

                // The setters raise only for changed values; this raises for every property,
                // including unchanged ones.
                sceneViewModel.RaiseAllPropertiesChanged();
            }
            catch (System.Exception ex)
            {
                Core.Common.Services.Logger.Current.Exception("UpdateSceneToCurrentStateAsync", ex);
                // Rethrown so the calling update variant skips persisting and shows its error
                // dialog.
                throw;
            }
        }

        /// <summary>
        ///     Start renaming a user scene by request confirm
        /// </summary>
        /// <param name="sceneViewModel">The scene viewmodel.</param>
        /// <returns></returns>
        private async System.Threading.Tasks.Task<bool> RenameUserScene(SceneViewModel sceneViewModel)
        {
            try
            {
                // The rename only changes the row's Name and with it Scene.Name; it is saved here
                // only when the prompt was confirmed and the name passed the duplicate check.
                var hasRenameSucceeded = await RenameSceneAsync(sceneViewModel);
                if (hasRenameSucceeded)
                {
                    await _sceneDataStore.SaveOrUpdateAsync(sceneViewModel.Scene);
                }
                return hasRenameSucceeded;
            }
            catch (System.Exception ex)
            {
                Core.Common.Services.Logger.Current.Exception("RenameUserScene", ex);
                await Extensions.Extensions.ShowErrorDialogAsync(UserDialogs,
                    Resources.AppResources.ErrorWhileRenameingTheUserScene, 2000);
                return false;
            }
        }

        /// <summary>
        ///     Start renaming a controller scene by request confirm
        /// </summary>
        /// <param name="sceneViewModel">The scene viewmodel.</param>
        /// <returns></returns>
        private async System.Threading.Tasks.Task<bool> RenameControllerScene(SceneViewModel sceneViewModel)
        {
            try
            {
                // Passing true makes the duplicate check search the controller's scene list
                // instead of the data store.
                var hasRenameSucceeded = await RenameSceneAsync(sceneViewModel, true);
                if (hasRenameSucceeded)
                {
                    // Pushes the new name to the controller only after the local rename has been
                    // accepted.
                    await ActiveController.ControllerInfo.ControllerScenes.UpdateSceneNameAsync(
                        sceneViewModel.Scene);
                }
                return hasRenameSucceeded;
            }
            catch (System.Exception ex)
            {
                Core.Common.Services.Logger.Current.Exception("RenameControllerScene", ex);
                await Extensions.Extensions.ShowErrorDialogAsync(UserDialogs,
                    Resources.AppResources.ErrorWhileRenameingTheControllerScene, 2000);
                return false;
            }
        }

        /// <summary>
        /// Prompts for a new name, checks it against existing scenes of the same kind and writes it
        /// to the row only when no other scene has it; returns whether the name was applied.
        /// </summary>
        private async System.Threading.Tasks.Task<bool> RenameSceneAsync(SceneViewModel sceneViewModel,
            bool controllerScene = false)
        {
            try
            {
                if (sceneViewModel == null)
                {
                    return false;
                }

                // Text starts as the current name, and the code below reads config.Text as the
                // entered name after the prompt.
                var config = new Acr.UserDialogs.PromptConfig
                {
                    Text = sceneViewModel.Name,
                    Title = Resources.AppResources.Name,
                    OkText = Resources.AppResources.Ok,
                    CancelText = Resources.AppResources.Cancel,
                    InputType = Acr.UserDialogs.InputType.Name,
                    Message = Resources.AppResources.AddNameMessage,
                    Placeholder = Resources.AppResources.NamePlaceHolder
                };
                var hasRenameSucceeded = false;

                // Nothing changes unless RequestInputAsync returns true; otherwise the method
                // returns false.
                if (await Utils.InputUtils.RequestInputAsync(UserDialogs, config,
                    Core.Common.Contracts.InputTypes.SceneName))
                {
                    Models.App.Scene existingScene;

                    if (controllerScene)
                    {
                        // Controller scenes are checked in memory against ControllerScenesList
                        // entries by Value.Name.
                        existingScene =
                            ActiveController?.ControllerInfo.ControllerScenes.ControllerScenesList.FirstOrDefault(
                                s => s.Value.Name == config.Text).Value;
                    }
                    else
                    {
                        // User scenes are looked up in the store within the same controller id, so
                        // equal names under another controller do not block the rename.
                        existingScene = await _sceneDataStore.GetSceneByName(sceneViewModel.Scene.ControllerId, config.Text);
                    }

                    // Keeping the same name passes even though the lookup finds the row itself:
                    // renaming "Evening" to "Evening" succeeds, while renaming it to "Morning"
                    // when a "Morning" exists shows the warning and returns false.
                    if (existingScene == null || config.Text == sceneViewModel.Name)
                    {
                        sceneViewModel.Name = config.Text;
                        hasRenameSucceeded = true;
                    }
                    else
                    {
                        await
                            UserDialogs.AlertAsync(Resources.AppResources.SceneWithTheSameNameExists,
                                Resources.AppResources.Warning);
                    }
                }
                return hasRenameSucceeded;
            }
            catch (System.Exception ex)
            {
                Core.Common.Services.Logger.Current.Exception("RenameSceneAsync", ex);
                // Rethrown so the rename variant logs it, shows its own error dialog and returns
                // false.
                throw;
            }
        }

        private async System.Threading.Tasks.Task LoadControllerScenes()
        {
            try
            {
                IsBusy = true;

                if (ActiveController == null)
                {
                    return;
                }
                // Dali and Switch controllers return before reading, so they add no controller
                // scenes.
                if (ActiveController.Type == Core.ControllerCommunication.ControllerType.Dali ||
                    ActiveController.Type == Core.ControllerCommunication.ControllerType.Switch)
                {
                    return;
                }

                await ActiveController.ReadControllerScenesAsync(false);

                foreach (var scene in ActiveController.ControllerInfo.ControllerScenes.ControllerScenesList)
                {
                    // Set on the model before wrapping, so the row reports IsControllerScene, its
                    // context actions go to the controller variants, and OnSceneCreated matches it
                    // as a controller scene.
                    scene.Value.IsControllerScene = true;
                    SceneList.Add(CreateSceneViewModel(scene.Value));
                }
            }
            catch (System.Exception ex)
            {
                Core.Common.Services.Logger.Current.Exception("LoadControllerScenes", ex);
                throw;
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
