/*
 * Runs the scenes tab. It loads scenes from a local data store and from the active controller into
 * one of two observable lists: the groupcast list when the controller supports grouping, the plain
 * scene list otherwise. Start, connection-state changes and pull-to-refresh all trigger a refresh,
 * and a one-slot semaphore serializes them; each refresh clears the list and refills it, and every
 * add or remove resorts it by scene index. The context-action commands open an action sheet whose
 * rename, update and delete handlers depend on whether the scene lives on the controller or only
 * in the local store. Repeated taps on a groupcast scene's id button cycle its index, and a
 * two-second timer then swaps the indices on the controller.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using MvvmCross;
using Syrovio.Bt.Core.Commands;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Contracts.Persistence;
using Syrovio.Bt.Core.ControllerCommunication;
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.Events;
using Syrovio.Bt.Core.Extensions;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.Messages.CurrentController;
using Syrovio.Bt.Core.Models.App;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.ViewModels.Common;
using Syrovio.Bt.Core.ViewModels.DiscoveryControllers;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.ViewModels.HomeTabs
{
    /// <summary>
    /// Each scene list entry is a view model wrapping a model scene. Entries flagged
    /// IsControllerScene come from the controller; the others come from the local data store for
    /// the active controller's id.
    /// </summary>
    public class ScenesTabViewModel : ConnectionBaseViewModel
    {
        private readonly ISceneDataStore _sceneDataStore;
        private readonly ISceneGroupcastDataStore _sceneGroupcastDataStore;

        /// <summary>
        /// One slot, so only one refresh at a time clears and refills a list. WaitAsync queues a
        /// second caller rather than skipping it, so an overlapping refresh runs after the first
        /// one releases the slot.
        /// </summary>
        private readonly System.Threading.SemaphoreSlim _refreshLock = new System.Threading.SemaphoreSlim(1, 1);
        private bool _isSceneListRefreshing;
        /// <summary>
        /// One-shot timer that is recreated on every id-button tap. A tap inside the two-second
        /// window therefore pushes the commit back.
        /// </summary>
        private System.Threading.Timer _sceneIdTimer;

        public ObservableCollection<SceneViewModel> SceneList { get; private set; }
        public ObservableCollection<SceneGroupcastViewModel> SceneGroupcastList { get; private set; }

        public bool IsSceneListRefreshing
        {
            get => _isSceneListRefreshing;
            set
            {
                // Raises the change notification only when the value actually changes, so setting
                // it to true twice notifies once.
                if (_isSceneListRefreshing == value)
                {
                    return;
                }
                _isSceneListRefreshing = value;
                RaisePropertyChanged(nameof(IsSceneListRefreshing));
            }
        }
        
        public bool IsOffline => IsCurrentControllerOffline;
        /// <summary>
        /// Stays false while offline even if both lists are empty. For example, online with no
        /// scenes this is true, but offline with no scenes it is false.
        /// </summary>
        public bool NoScenesAvailable => !IsOffline && SceneList.Count == 0 && SceneGroupcastList.Count == 0;
        /// <summary>
        /// This and the next property are exact opposites except when no scenes are available,
        /// where both are false. In demo mode, or with grouping support, the groupcast list is the
        /// visible one.
        /// </summary>
        public bool AreGroupcastScenesVisible => !NoScenesAvailable && (ActiveController.IsGroupingSupported || IsDemoMode);
        public bool AreBroadcastScenesVisible => !NoScenesAvailable && !ActiveController.IsGroupingSupported && !IsDemoMode;

        public ICommand GoToControllersListCommand { get; }
        public ICommand ApplySceneCommand { get; }
        public ICommand ApplySceneGroupcastCommand { get; }
        public ICommand ShowSceneContextActionsCommand { get; }
        public ICommand ShowSceneGroupcastContextActionsCommand { get; }
        public ICommand SceneGroupcastSceneIdButtonTapCommand { get; }
        public ICommand RefreshSceneListCommand { get; }

        #region ChangeIdForSceneGroupcast

        /// <summary>
        /// Guards the start and next ids below, which both the tap handler and the timer callback
        /// on a pool thread touch.
        /// </summary>
        private object _sceneGroupcastChangeIdLock = new object();
        /// <summary>
        /// 255 marks that no id change is in progress; the timeout resets both fields to it after
        /// every series of taps.
        /// </summary>
        private byte _nextSceneId = 255;
        /// <summary>
        /// Holds the scene index recorded at the first tap of a series, as a byte.
        /// </summary>
        private byte _startSceneId = 255;

        #endregion

        public ScenesTabViewModel()
        {
            Title = AppResources.Scenes;

            _sceneDataStore = ServiceUtils.GetService<ISceneDataStore>();
            _sceneGroupcastDataStore = ServiceUtils.GetService<ISceneGroupcastDataStore>();

            // Scenes created elsewhere arrive here and are merged into the lists without a full
            // refresh.
            EventAggregator.Subscribe<SceneCreatedEvent, Scene>(OnSceneCreated);
            EventAggregator.Subscribe<SceneGroupcastCreatedEvent, SceneGroupcast>(OnSceneGroupcastCreated);

            // Both lists start as extended collections. Sorting later replaces them with plain
            // ObservableCollection instances.
            SceneList = new ObservableCollectionEx<SceneViewModel>();
            SceneGroupcastList = new ObservableCollectionEx<SceneGroupcastViewModel>();

            // One handler serves both lists, so either list changing re-raises both visibility
            // flags.
            SceneList.CollectionChanged += OnSceneCollectionChanged;
            SceneGroupcastList.CollectionChanged += OnSceneCollectionChanged;

            // Pull-to-refresh forces a fresh read from the controller. The flag drives the
            // refreshing indicator and is cleared once the refresh finishes, including when it
            // failed, because RefreshSceneListAsync catches its own exceptions.
            RefreshSceneListCommand = new Command(async () =>
            {
                IsSceneListRefreshing = true;
                await RefreshSceneListAsync(true);
                IsSceneListRefreshing = false;
            });

            // Built through the IoC container so that their dependencies are injected.
            ApplySceneCommand = Mvx.IoCProvider.IoCConstruct<ApplySceneCommand>();
            ApplySceneGroupcastCommand = Mvx.IoCProvider.IoCConstruct<ApplySceneGroupcastCommand>();

            ShowSceneContextActionsCommand = new Command<SceneViewModel>((scene) =>
            {
                Logger.Current.Error($">>>>> On ShowSceneContextActions: {scene.Name} <<<<<");
                // Controller scenes get handlers that write to the controller; user scenes get
                // handlers that write to the local store.
                Action<SceneViewModel> optionAction = scene.IsControllerScene ? ControllerSceneOptions : (Action<SceneViewModel>)UserSceneOptions;
                optionAction(scene);
            });

            ShowSceneGroupcastContextActionsCommand = new Command<SceneGroupcastViewModel>((scene) =>
            {
                Logger.Current.Error($">>>>> On ShowSceneGroupcastContextActions: {scene.Name} <<<<<");
                Action<SceneGroupcastViewModel> optionAction = scene.IsControllerScene ? ControllerSceneGroupcastOptions : (Action<SceneGroupcastViewModel>)UserSceneGroupcastOptions;
                optionAction(scene);
            });

            // The tap handler starts or extends an id-change series; see
            // OnSceneGroupcastSceneIdButtonTap.
            SceneGroupcastSceneIdButtonTapCommand = new Command<SceneGroupcastViewModel>(OnSceneGroupcastSceneIdButtonTap);

            GoToControllersListCommand = new Command(() =>
            {
                this.ShowAsCleanViewModel<AvailableControllersListViewModel>();
            });
        }

        /// <summary>
        /// Chooses which list to sort from visibility. When no scenes are available,
        /// AreBroadcastScenesVisible is false, so the groupcast list is the one sorted.
        /// </summary>
        private void SceneListSort()
        {
            if (AreBroadcastScenesVisible)
            {
                SceneListBroadcastSort();
            }
            else
            {
                SceneGroupcastListSort();
            }
        }
        private void SceneGroupcastListSort()
        {
            // Builds a new sorted collection rather than reordering in place. For example, indices
            // 2, 0, 1 become 0, 1, 2. The handler must be attached again because the new instance
            // has no subscribers, and the property change lets bindings pick up the new instance.
            SceneGroupcastList = new ObservableCollection<SceneGroupcastViewModel>(SceneGroupcastList.OrderBy(x => x.Scene.Index));
            SceneGroupcastList.CollectionChanged += OnSceneCollectionChanged;
            RaisePropertyChanged(nameof(SceneGroupcastList));
        }

        private void SceneListBroadcastSort()
        {
            // Same replace-and-resubscribe pattern as the groupcast sort, applied to the plain
            // scene list.
            SceneList = new ObservableCollection<SceneViewModel>(SceneList.OrderBy(x => x.Scene.Index));
            SceneList.CollectionChanged += OnSceneCollectionChanged;
            RaisePropertyChanged(nameof(SceneList));
        }

        /// <summary>
        /// The first tap of a series records the scene's current index and publishes a start event.
        /// Later taps within the timeout only advance the candidate index and restart the timer.
        /// </summary>
        private void OnSceneGroupcastSceneIdButtonTap(SceneGroupcastViewModel sceneGroupcastViewModel)
        {
            lock (_sceneGroupcastChangeIdLock)
            {
                // 255 means no series is running; the timeout callback puts the value back to 255
                // when it commits.
                if (_startSceneId == 255)
                {
                    _startSceneId = sceneGroupcastViewModel.Scene.Index;
                    EventAggregator.Publish<SceneChangeIdStartEvent, byte>(_startSceneId);
                }

                IncreaseSceneId(sceneGroupcastViewModel);
            }
        }

        private void IncreaseSceneId(SceneGroupcastViewModel sceneGroupcastViewModel)
        {
            // Disposing the previous timer before creating the next keeps a single pending timeout
            // per series.
            _sceneIdTimer?.Dispose();
            GetNewSceneGroupcastId(sceneGroupcastViewModel);
            // A due time of 2000 ms and a period of -1 make the timer fire once.
            _sceneIdTimer = new System.Threading.Timer(OnSceneGroupcastChangeIdTimeout, null, (int)TimeSpan.FromSeconds(2).TotalMilliseconds, -1);
        }

        /// <summary>
        /// async void because a Timer callback must return void, so every exception is caught and
        /// logged here. The ids are copied and reset under the lock, so a tap arriving after this
        /// point starts a new series.
        /// </summary>
        private async void OnSceneGroupcastChangeIdTimeout(object state)
        {
            byte startSceneId;
            byte nextSceneId;
            lock (_sceneGroupcastChangeIdLock)
            {
                startSceneId = _startSceneId;
                nextSceneId = _nextSceneId;
                _nextSceneId = 255;
                _startSceneId = 255;
            }

            try
            {
                // If the taps cycled back to the starting index, no swap is sent. For example,
                // start 1 with taps moving to 2 and then 3 swaps 1 and 3, while a full cycle
                // ending on 1 sends nothing.
                if (startSceneId != nextSceneId)
                {
                    await SceneGroupcastSwapIdAsync(startSceneId, nextSceneId);
                }

                // Resorts after the swap so the list order follows the new indices; this runs even
                // when no swap was sent.
                SceneGroupcastListSort();

                EventAggregator.Publish<SceneChangeIdEndEvent, byte>(startSceneId);
            }
            catch (Exception exp)
            {
                Logger.Current.Exception(nameof(OnSceneGroupcastChangeIdTimeout), exp);
            }
        }

        /// <summary>
        /// The controller reports success as a bool, and false only shows an alert. An exception
        /// propagates to the timeout handler, which logs it and skips the end event.
        /// </summary>
        private async Task SceneGroupcastSwapIdAsync(byte startId, byte endId)
        {
            if (!await ActiveController.ControllerInfo.ControllerScenesGroupcast.SwapSceneIndex(startId, endId))
            {
                await UserDialogs.AlertAsync("Failed to change sceneId", "Ok");
            }
        }

        /// <summary>
        /// Cycles the view model's SceneIndex from 0 up to the smaller of Count-1 and 3, wrapping
        /// to 0. With 3 scenes a tap sequence from 0 gives 1, 2, 0; with 6 scenes it gives 1, 2, 3,
        /// 0.
        /// </summary>
        private void GetNewSceneGroupcastId(SceneGroupcastViewModel sceneGroupcastViewModel)
        {
            if (sceneGroupcastViewModel.SceneIndex >= SceneGroupcastList.Count - 1 || sceneGroupcastViewModel.SceneIndex >= 3)
            {
                sceneGroupcastViewModel.SceneIndex = 0;
            }
            else
            {
                sceneGroupcastViewModel.SceneIndex++;
            }
            // The latest candidate is kept for the timeout, which compares it with the start id.
            _nextSceneId = sceneGroupcastViewModel.SceneIndex;
        }

        private void OnSceneGroupcastCreated(SceneGroupcast scene)
        {
            // A scene is treated as the same one when name, controller id and controller/user
            // origin all match. A match is updated in place instead of being added twice.
            SceneGroupcastViewModel sceneGroupcastViewModel = SceneGroupcastList.FirstOrDefault(s => s.Name == scene.Name && s.Scene.ControllerId == scene.ControllerId && s.IsControllerScene == scene.IsControllerScene);
            if (sceneGroupcastViewModel != null)
            {
                sceneGroupcastViewModel.TwLevels = scene.TwLevels;
                sceneGroupcastViewModel.LightLevels = scene.LightLevels;
                sceneGroupcastViewModel.RaiseAllPropertiesChanged();
                return;
            }

            bool insertedLocal = false;
            SceneGroupcastViewModel sceneViewModel = CreateSceneGroupcastViewModel(scene);

            // When the user-app flag is set, the new scene goes in front of the first controller
            // scene found. Otherwise, or when the list has no controller scene, it is appended.
            if (Syrovio.IsUserApp)
            {
                for (int i = 0; i < SceneGroupcastList.Count; i++)
                {
                    if (!SceneGroupcastList[i].IsControllerScene)
                    {
                        continue;
                    }
                    // The insert raises CollectionChanged with Add, which resorts the list by
                    // index.
                    SceneGroupcastList.Insert(i, sceneViewModel);
                    insertedLocal = true;
                    break;
                }
            }

            if (!insertedLocal)
            {
                SceneGroupcastList.Add(sceneViewModel);
            }

            // Raised explicitly because NoScenesAvailable is computed and has no backing field to
            // notify from.
            RaisePropertyChanged(nameof(NoScenesAvailable));
        }

        private void OnSceneCreated(Scene scene)
        {
            // Same matching rule as for groupcast scenes, but with a single TwLevel and LightLevel
            // instead of arrays.
            SceneViewModel sceneViewModel = SceneList.FirstOrDefault(s => s.Name == scene.Name && s.Scene.ControllerId == scene.ControllerId && s.IsControllerScene == scene.IsControllerScene);
            if (sceneViewModel != null)
            {
                sceneViewModel.TwLevel = scene.TwLevel;
                sceneViewModel.LightLevel = scene.LightLevel;
                sceneViewModel.RaiseAllPropertiesChanged();
                return;
            }

            bool insertedLocal = false;
            SceneViewModel sceneViewModelNew = CreateSceneViewModel(scene);

            // When the user-app flag is set, the new scene goes before the first controller scene;
            // otherwise it is appended.
            if (Syrovio.IsUserApp)
            {
                for (int i = 0; i < SceneList.Count; i++)
                {
                    if (!SceneList[i].IsControllerScene)
                    {
                        continue;
                    }
                    SceneList.Insert(i, sceneViewModelNew);
                    insertedLocal = true;
                    break;
                }
            }

            if (!insertedLocal)
            {
                SceneList.Add(sceneViewModelNew);
            }

            RaisePropertyChanged(nameof(NoScenesAvailable));
        }

        private SceneViewModel CreateSceneViewModel(Scene scene)
        {
            return new SceneViewModel(scene, SelectItemAction, ClickItemAction);
        }

        private SceneGroupcastViewModel CreateSceneGroupcastViewModel(SceneGroupcast scene)
        {
            // Groupcast view models also receive the event aggregator, which the plain scene view
            // models do not.
            return new SceneGroupcastViewModel(scene, SelectItemAction, ClickItemAction, EventAggregator);
        }

        private void ClickItemAction(ListItemViewModel listItemViewModel)
        {
        }

        private void SelectItemAction(ListItemViewModel listItemViewModel)
        {
        }

        /// <summary>
        /// The visibility flags depend on list counts, so they are re-raised on every change.
        /// </summary>
        private void OnSceneCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Which list shows depends on whether there are scenes.
            RaisePropertyChanged(nameof(AreGroupcastScenesVisible));
            RaisePropertyChanged(nameof(AreBroadcastScenesVisible));
            switch (e.Action)
            {
                // Add, Remove and Reset resort the visible list. Replace and Move leave the order
                // unchanged.
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    SceneListSort();
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
                    break;
            }
        }

        protected override async void OnActiveControllerConnectionStateChangedAsync(ControllerConnectionStateMessage controllerConnectionStateMessage)
        {
            // The base handler runs first so that the connection state is updated before the
            // refresh reads it.
            base.OnActiveControllerConnectionStateChangedAsync(controllerConnectionStateMessage);
            await RefreshSceneListAsync();
        }

        public override async void Start()
        {
            // The first load reads without forcing, so values already cached by the controller
            // objects can be reused.
            base.Start();
            await RefreshSceneListAsync();
        }

        private async Task RefreshSceneListAsync(bool forceRead = false)
        {
            try
            {
                // Grouping support picks exactly one list to refresh, and the other list is left
                // as it was.
                if (ActiveController.IsGroupingSupported)
                {
                    await RefreshSceneGroupcastAsync(forceRead);
                }
                else
                {
                    await RefreshSceneListBroadcastAsync(forceRead);
                }
            }
            catch (Exception exp)
            {
                Logger.Current.Exception(nameof(RefreshSceneListAsync), exp);
            }
            // NoScenesAvailable is raised even when the refresh failed, so the empty-state view
            // matches whatever is now in the lists.
            await RaisePropertyChanged(nameof(NoScenesAvailable));
        }

        private async Task RefreshSceneGroupcastAsync(bool forceRead = false)
        {
            // The slot is taken before IsBusy is set, and the finally block releases it even if
            // loading throws.
            await _refreshLock.WaitAsync();
            IsBusy = true;

            try
            {
                // Clearing raises Reset, which resorts the list and updates visibility before the
                // reload begins.
                SceneGroupcastList.Clear();
                switch (CurrentDeviceState)
                {
                    case ControllerState.Demo:
                        // User scenes are loaded, before the controller scenes, only for the
                        // Control app type. Demo and Online follow the same path.
                        if (AppInfo.AppType == AppType.Control)
                        {
                            await LoadUserScenesGroupcast();
                        }
                        await LoadControllerScenesGroupcast(forceRead);
                        break;
                    case ControllerState.Online:
                        if (AppInfo.AppType == AppType.Control)
                        {
                            await LoadUserScenesGroupcast();
                        }
                        await LoadControllerScenesGroupcast(forceRead);
                        break;
                    // When offline, the list stays empty after the clear.
                    case ControllerState.Offline:
                        break;
                    default:
                        // An unknown state throws here, and the catch below turns it into a logged
                        // error and a dialog.
                        throw new ArgumentOutOfRangeException();
                }
            }
            catch (Exception exp)
            {
                // Loaders log and rethrow, so this is where a loading failure is shown to the
                // user. The list keeps whatever was added before the failure.
                Logger.Current.Exception(nameof(RefreshSceneListAsync), exp);
                await UserDialogs.ShowErrorDialogAsync(AppResources.ErrorWhileLoadingTheScenes);
            }
            finally
            {
                IsBusy = false;
                _refreshLock.Release();
            }
        }

        private async Task RefreshSceneListBroadcastAsync(bool forceRead = false)
        {
            await _refreshLock.WaitAsync();
            IsBusy = true;

            try
            {
                SceneList.Clear();
                switch (CurrentDeviceState)
                {
                    // Unlike the groupcast path, demo mode here loads only the local user scenes
                    // and never touches the controller.
                    case ControllerState.Demo:
                        await LoadUserScenes();
                        break;
                    // Online loads user scenes only for the Control app type, then always loads
                    // controller scenes.
                    case ControllerState.Online:
                        if (AppInfo.AppType == AppType.Control)
                        {
                            await LoadUserScenes();
                        }
                        await LoadControllerScenes(forceRead);
                        break;
                    case ControllerState.Offline:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            catch (Exception exp)
            {
                Logger.Current.Exception(nameof(RefreshSceneListAsync), exp);
                await UserDialogs.ShowErrorDialogAsync(AppResources.ErrorWhileLoadingTheScenes);
            }
            finally
            {
                IsBusy = false;
                _refreshLock.Release();
            }
        }

        private async Task LoadControllerScenesGroupcast(bool forceRead = false)
        {
            try
            {
                IsBusy = true;

                // With no active controller, or with either of the two controller types excluded
                // below, nothing is added and no error is raised.
                if (ActiveController == null)
                {
                    return;
                }

                if(ActiveController.Type == ControllerTypes.LuxEyeDali || ActiveController.Type == ControllerTypes.LuxEyeSwitch)
                {
                    return;
                }
                // Loads into the controller object's own dictionary first; the loop then wraps
                // each entry.
                await ActiveController.ControllerInfo.ControllerScenesGroupcast.LoadAllScenesAsync(forceRead);
                foreach (KeyValuePair<int, SceneGroupcast> controllerSceneGroupcastModel in ActiveController.ControllerInfo.ControllerScenesGroupcast.ControllerScenesList)
                {
                    // Flags the model as a controller scene, so that context actions route to the
                    // controller handlers and created-event matching tells it apart from a local
                    // scene.
                    controllerSceneGroupcastModel.Value.IsControllerScene = true;
                    SceneGroupcastList.Add(CreateSceneGroupcastViewModel(controllerSceneGroupcastModel.Value));
                }
            }
            catch (Exception exp)
            {
                Logger.Current.Exception(nameof(LoadControllerScenesGroupcast), exp);
                // Rethrown so the calling refresh shows the error dialog; IsBusy is still cleared
                // by the finally block.
                throw;
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task LoadUserScenesGroupcast()
        {
            try
            {
                // Only scenes stored under the active controller's id are loaded.
                List<SceneGroupcast> scenes = await _sceneGroupcastDataStore.LoadAllAsync(ActiveController.Id);

                foreach (SceneGroupcast scene in scenes)
                {
                    SceneGroupcastList.Add(CreateSceneGroupcastViewModel(scene));
                }
            }
            catch (Exception exp)
            {
                Logger.Current.Exception(nameof(LoadUserScenesGroupcast), exp);
                throw;
            }
        }

        private async Task LoadUserScenes()
        {
            try
            {
                List<Scene> scenes = await _sceneDataStore.LoadAllAsync(ActiveController.Id);

                foreach (Scene scene in scenes)
                {
                    SceneList.Add(CreateSceneViewModel(scene));
                }
            }
            catch (Exception exp)
            {
                Logger.Current.Exception(nameof(LoadUserScenes), exp);
                throw;
            }
        }

        private void UserSceneOptions(SceneViewModel sceneViewModel)
        {
            // The user-scene handlers persist to the local data store.
            ShowSceneOptions(sceneViewModel, RenameUserScene, UpdateUserSceneToCurrentState, DeleteUserScene);
        }

        private void UserSceneGroupcastOptions(SceneGroupcastViewModel sceneViewModel)
        {
            ShowSceneGroupcastOptions(sceneViewModel, RenameUserSceneGroupcast, UpdateUserSceneGroupcastToCurrentState, DeleteUserSceneGroupcast);
        }

        private void ControllerSceneOptions(SceneViewModel sceneViewModel)
        {
            // The controller-scene handlers send changes to the controller.
            ShowSceneOptions(sceneViewModel, RenameControllerScene, UpdateControllerSceneToCurrentState, DeleteControllerScene);
        }

        private void ControllerSceneGroupcastOptions(SceneGroupcastViewModel sceneViewModel)
        {
            ShowSceneGroupcastOptions(sceneViewModel, RenameControllerSceneGroupcast, UpdateControllerSceneGroupcastToCurrentState, DeleteControllerSceneGroupcast);
        }

        private void ShowSceneOptions(SceneViewModel sceneViewModel, Func<SceneViewModel, Task> renameScene, Func<SceneViewModel, Task> updateScene, Func<SceneViewModel, Task> deleteScene)
        {
            // Rename and update are regular options, and delete is shown as the destructive one.
            // Each option wraps the async handler in a lambda, because an ActionSheetOption takes
            // a plain action; the view model is captured when the sheet is built.
            ActionSheetConfig config = new ActionSheetConfig
            {
                Title = AppResources.Options,
                Cancel = new ActionSheetOption(AppResources.Cancel),
                Options = new List<ActionSheetOption>
                    {
                        new ActionSheetOption(AppResources.Rename,async () => await renameScene(sceneViewModel)),
                        new ActionSheetOption(AppResources.UpdateSceneValues,async () => await updateScene(sceneViewModel))
                    },
                Destructive = new ActionSheetOption(AppResources.Delete, async () => await deleteScene(sceneViewModel))
            };

            UserDialogs.ActionSheet(config);
        }

        private void ShowSceneGroupcastOptions(SceneGroupcastViewModel sceneViewModel, Func<SceneGroupcastViewModel, Task> renameScene, Func<SceneGroupcastViewModel, Task> updateScene, Func<SceneGroupcastViewModel, Task> deleteScene)
        {
            // Same layout as the plain scene sheet, but wired to the groupcast handlers passed in.
            ActionSheetConfig config = new ActionSheetConfig
            {
                Title = AppResources.Options,
                Cancel = new ActionSheetOption(AppResources.Cancel),
                Options = new List<ActionSheetOption>
                    {
                        new ActionSheetOption(AppResources.Rename,async () => await renameScene(sceneViewModel)),
                        new ActionSheetOption(AppResources.UpdateSceneValues,async () => await updateScene(sceneViewModel))
                    },
                Destructive = new ActionSheetOption(AppResources.Delete, async () => await deleteScene(sceneViewModel))
            };

            UserDialogs.ActionSheet(config);
        }

        private async Task DeleteUserScene(SceneViewModel sceneViewModel)
        {
            try
            {
                if (sceneViewModel == null)
                {
                    return;
                }
                // The store is updated before the list. If removal throws, the entry stays visible
                // and an error is shown.
                await _sceneDataStore.RemoveAsync(sceneViewModel.Scene);
                DeleteScene(sceneViewModel);
            }
            catch (Exception exp)
            {
                Logger.Current.Exception(nameof(DeleteUserScene), exp);
                await UserDialogs.ShowErrorDialogAsync(AppResources.ErrorWhileTryingToDeleteAUserScene);
            }
        }

        private async Task DeleteUserSceneGroupcast(SceneGroupcastViewModel sceneViewModel)
        {
            try
            {
                if (sceneViewModel == null)
                {
                    return;
                }
                await _sceneGroupcastDataStore.RemoveAsync(sceneViewModel.Scene);
                DeleteSceneGroupcast(sceneViewModel);
            }
            catch (Exception exp)
            {
                Logger.Current.Exception(nameof(DeleteUserSceneGroupcast), exp);
                await UserDialogs.ShowErrorDialogAsync(AppResources.ErrorWhileTryingToDeleteAUserScene);
            }
        }

        private async Task DeleteControllerScene(SceneViewModel sceneViewModel)
        {
            try
            {
                if (sceneViewModel == null)
                {
                    return;
                }
                // Deletes by the scene's index on the controller, then removes the entry locally.
                await ActiveController.ControllerInfo.ControllerScenes.DeleteScene(sceneViewModel.Scene.Index);
                DeleteScene(sceneViewModel);
            }
            catch (Exception exp)
            {
                Logger.Current.Exception(nameof(DeleteControllerScene), exp);
                await UserDialogs.ShowErrorDialogAsync(AppResources.ErrorWhileTryingToDeleteAScene);
            }
        }

        public async Task DeleteControllerSceneGroupcast(SceneGroupcastViewModel sceneViewModel)
        {
            try
            {
                if (sceneViewModel == null)
                {
                    return;
                }
                // Removes the entry locally, then reloads the whole groupcast list from the
                // controller without forcing a read. The reload waits for the refresh slot if
                // another refresh holds it.
                await ActiveController.ControllerInfo.ControllerScenesGroupcast.DeleteScene(sceneViewModel.Scene.Index);
                DeleteSceneGroupcast(sceneViewModel);
                await RefreshSceneGroupcastAsync();
            }
            catch (Exception exp)
            {
                Logger.Current.Exception(nameof(DeleteControllerSceneGroupcast), exp);
                await UserDialogs.ShowErrorDialogAsync(AppResources.ErrorWhileTryingToDeleteAScene);
            }
        }

        private void DeleteScene(SceneViewModel sceneViewModel)
        {
            // Remove raises CollectionChanged, which updates visibility and resorts the list.
            SceneList.Remove(sceneViewModel);
            RaisePropertyChanged(nameof(NoScenesAvailable));
        }

        private void DeleteSceneGroupcast(SceneGroupcastViewModel sceneViewModel)
        {
            SceneGroupcastList.Remove(sceneViewModel);
            RaisePropertyChanged(nameof(NoScenesAvailable));
        }

        private async Task UpdateUserSceneToCurrentState(SceneViewModel sceneViewModel)
        {
            if (sceneViewModel == null)
            {
                return;
            }
            try
            {
                // Reads the current levels into the view model, then persists them. If the read
                // throws, it shows its own dialog and rethrows, so the save is skipped and this
                // method shows a second message.
                await UpdateSceneToCurrentStateAsync(sceneViewModel);
                await _sceneDataStore.SaveOrUpdateAsync(sceneViewModel.Scene);
            }
            catch (Exception exp)
            {
                Logger.Current.Exception($"{nameof(UpdateUserSceneToCurrentState)} {AppResources.ErrorDuringUpdatingUserScene}", exp);
                await UserDialogs.ShowErrorDialogAsync(AppResources.ErrorDuringUpdatingUserScene);
            }
        }

        private async Task UpdateUserSceneGroupcastToCurrentState(SceneGroupcastViewModel sceneViewModel)
        {
            if (sceneViewModel == null)
            {
                return;
            }
            try
            {
                // A status failure during the read only shows a dialog without throwing, so the
                // save below still runs with the previous levels.
                await UpdateSceneGroupcastToCurrentStateAsync(sceneViewModel);
                await _sceneGroupcastDataStore.SaveOrUpdateAsync(sceneViewModel.Scene);
            }
            catch (Exception exp)
            {
                Logger.Current.Exception($"{nameof(UpdateUserSceneGroupcastToCurrentState)} {AppResources.ErrorDuringUpdatingUserScene}", exp);
                await UserDialogs.ShowErrorDialogAsync(AppResources.ErrorDuringUpdatingUserScene);
            }
        }

        private async Task UpdateControllerSceneToCurrentState(SceneViewModel sceneViewModel)
        {
            if (sceneViewModel == null)
            {
                return;
            }
            try
            {
                await UpdateSceneToCurrentStateAsync(sceneViewModel);
                // The updated levels are written to the controller after being read into the view
                // model.
                await ActiveController.UpdateSceneInControllerAsync(sceneViewModel.Scene);
            }
            catch (Exception exp)
            {
                Logger.Current.Exception($"{nameof(UpdateControllerSceneToCurrentState)} {AppResources.ErrorDuringUpdatingUserScene}", exp);
                await UserDialogs.ShowErrorDialogAsync(AppResources.ErrorDuringUpdatingUserScene);
            }
        }

        private async Task UpdateControllerSceneGroupcastToCurrentState(SceneGroupcastViewModel sceneViewModel)
        {
            if (sceneViewModel == null)
            {
                return;
            }
            try
            {
                await UpdateSceneGroupcastToCurrentStateAsync(sceneViewModel);
                // Sends the whole groupcast scene, including its per-group arrays, to the
                // controller.
                await ActiveController.UpdateSceneGroupcastInControllerAsync(sceneViewModel.Scene);
            }
            catch (Exception exp)
            {
                Logger.Current.Exception($"{nameof(UpdateControllerSceneGroupcastToCurrentState)} {AppResources.ErrorDuringUpdatingUserScene}", exp);
                await UserDialogs.ShowErrorDialogAsync(AppResources.ErrorDuringUpdatingUserScene);
            }
        }

        private async Task UpdateSceneToCurrentStateAsync(SceneViewModel sceneViewModel)
        {
            try
            {
                // With tunable white support, a single read returns both levels. Otherwise only
                // the light level is read and TwLevel is forced to 0.
                if (IsTunableWhiteSupported)
                {
                    (bool bleDataStatus, LevelsData data) = await ActiveController.Levels.GetAsync();
                    sceneViewModel.LightLevel = data.LightLevel;
                    sceneViewModel.TwLevel = data.TwLevel;
                }
                else
                {
                    (bool bleDataStatus, byte llData) = await ActiveController.LightLevel.GetAsync();
                    sceneViewModel.LightLevel = llData;
                    sceneViewModel.TwLevel = 0;
                }
                // Raised once after both levels are set, so the bound views refresh together.
                sceneViewModel.RaiseAllPropertiesChanged();
            }
            catch (Exception exp)
            {
                Logger.Current.Exception(nameof(UpdateSceneToCurrentStateAsync), exp);
                await UserDialogs.ShowErrorDialogAsync(AppResources.ErrorWhileUpdatingTheScene);
                throw;
            }
        }

        private async Task UpdateSceneGroupcastToCurrentStateAsync(SceneGroupcastViewModel sceneViewModel)
        {
            try
            {
                (bool status, byte[] lightLevelData, ushort[] twLevelData) = await ActiveController.LightStatusGroups.GetGroupsStatusAsync();

                // The arrays are replaced as a whole, and only when the read reports success.
                if (status)
                {
                    sceneViewModel.LightLevels = lightLevelData;
                    sceneViewModel.TwLevels = twLevelData;
                    sceneViewModel.RaiseAllPropertiesChanged();
                }
                else
                {
                    await UserDialogs.ShowErrorDialogAsync(AppResources.ErrorWhileUpdatingTheScene);
                }
            }
            catch (Exception exp)
            {
                Logger.Current.Exception(nameof(UpdateSceneToCurrentStateAsync), exp);
                await UserDialogs.ShowErrorDialogAsync(AppResources.ErrorWhileUpdatingTheScene);
                throw;
            }
        }

        private async Task<bool> RenameUserScene(SceneViewModel sceneViewModel)
        {
            try
            {
                // The store is written only when the new name was accepted. A cancelled prompt or
                // a duplicate name returns false.
                bool hasRenameSucceeded = await RenameSceneAsync(sceneViewModel);

                if (hasRenameSucceeded)
                {
                    await _sceneDataStore.SaveOrUpdateAsync(sceneViewModel.Scene);
                }
                return hasRenameSucceeded;
            }
            catch (Exception exp)
            {
                Logger.Current.Exception(nameof(RenameUserScene), exp);
                await UserDialogs.ShowErrorDialogAsync(AppResources.ErrorWhileRenameingTheUserScene);
                return false;
            }
        }

        private async Task<bool> RenameUserSceneGroupcast(SceneGroupcastViewModel sceneViewModel)
        {
            try
            {
                bool hasRenameSucceeded = await RenameSceneGroupcastAsync(sceneViewModel);

                if (hasRenameSucceeded)
                {
                    await _sceneGroupcastDataStore.SaveOrUpdateAsync(sceneViewModel.Scene);
                }
                return hasRenameSucceeded;
            }
            catch (Exception exp)
            {
                Logger.Current.Exception(nameof(RenameUserSceneGroupcast), exp);
                await UserDialogs.ShowErrorDialogAsync(AppResources.ErrorWhileRenameingTheUserScene);
                return false;
            }
        }

        private async Task<bool> RenameControllerScene(SceneViewModel sceneViewModel)
        {
            try
            {
                // Passing true makes the duplicate check look in the controller's scene list
                // rather than in the local store.
                bool hasRenameSucceeded = await RenameSceneAsync(sceneViewModel, true);
                if (hasRenameSucceeded)
                {
                    // Sends only the renamed scene to the controller; levels and index are not
                    // touched here.
                    await ActiveController.ControllerInfo.ControllerScenes.UpdateSceneNameAsync(sceneViewModel.Scene);
                }
                return hasRenameSucceeded;
            }
            catch (Exception exp)
            {
                Logger.Current.Exception(nameof(RenameControllerScene), exp);
                await UserDialogs.ShowErrorDialogAsync(AppResources.ErrorWhileRenameingTheControllerScene);
                return false;
            }
        }

        private async Task<bool> RenameControllerSceneGroupcast(SceneGroupcastViewModel sceneViewModel)
        {
            try
            {
                bool hasRenameSucceeded = await RenameSceneGroupcastAsync(sceneViewModel, true);
                if (hasRenameSucceeded)
                {
                    await ActiveController.ControllerInfo.ControllerScenesGroupcast.UpdateSceneNameAsync(sceneViewModel.Scene);
                }
                return hasRenameSucceeded;
            }
            catch (Exception exp)
            {
                Logger.Current.Exception(nameof(RenameControllerSceneGroupcast), exp);
                await UserDialogs.ShowErrorDialogAsync(AppResources.ErrorWhileRenameingTheControllerScene);
                return false;
            }
        }

        private async Task<bool> RenameSceneAsync(SceneViewModel sceneViewModel, bool controllerScene = false)
        {
            try
            {
                if (sceneViewModel == null)
                {
                    return false;
                }

                // The prompt starts with the current name, so confirming it without edits keeps
                // that name.
                PromptConfig config = new PromptConfig
                {
                    Text = sceneViewModel.Name,
                    Title = AppResources.Name,
                    OkText = AppResources.Ok,
                    CancelText = AppResources.Cancel,
                    InputType = InputType.Name,
                    Message = AppResources.AddNameMessage,
                    Placeholder = AppResources.NamePlaceHolder
                };

                bool hasRenameSucceeded = false;

                // The input helper is given the dialog service, the config and the value 16, and
                // returns true only when the user confirmed.
                if (await InputUtils.RequestInputAsync(UserDialogs, config, 16))
                {
                    // Controller scenes are checked against the in-memory controller list;
                    // FirstOrDefault on the dictionary yields a default pair whose Value is null
                    // when nothing matches. User scenes are checked through the data store for the
                    // same controller id.
                    Scene nameInUse = controllerScene ? ActiveController?.ControllerInfo.ControllerScenes.ControllerScenesList.FirstOrDefault(s => s.Value.Name == config.Text).Value : await _sceneDataStore.GetSceneByName(sceneViewModel.Scene.ControllerId, config.Text);

                    // Keeping the same name counts as success. For example, renaming "Evening" to
                    // "Evening" passes even though the lookup finds the scene itself.
                    if (nameInUse == null || config.Text == sceneViewModel.Name)
                    {
                        sceneViewModel.Name = config.Text;
                        hasRenameSucceeded = true;
                    }
                    else
                    {
                        await UserDialogs.AlertAsync(AppResources.SceneWithTheSameNameExists, AppResources.Warning);
                    }
                }
                return hasRenameSucceeded;
            }
            catch (Exception exp)
            {
                Logger.Current.Exception(nameof(RenameSceneAsync), exp);
                throw;
            }
        }

        private async Task<bool> RenameSceneGroupcastAsync(SceneGroupcastViewModel sceneViewModel, bool controllerScene = false)
        {
            try
            {
                if (sceneViewModel == null)
                {
                    return false;
                }

                PromptConfig config = new PromptConfig
                {
                    Text = sceneViewModel.Name,
                    Title = AppResources.Name,
                    OkText = AppResources.Ok,
                    CancelText = AppResources.Cancel,
                    InputType = InputType.Name,
                    Message = AppResources.AddNameMessage,
                    Placeholder = AppResources.NamePlaceHolder
                };

                bool hasRenameSucceeded = false;

                if (await InputUtils.RequestInputAsync(UserDialogs, config, 16))
                {
                    // Same duplicate check as for plain scenes, against the groupcast dictionary
                    // or the groupcast store.
                    SceneGroupcast nameInUse = controllerScene ? ActiveController?.ControllerInfo.ControllerScenesGroupcast.ControllerScenesList.FirstOrDefault(s => s.Value.Name == config.Text).Value : await _sceneGroupcastDataStore.GetSceneByName(sceneViewModel.Scene.ControllerId, config.Text);

                    // Accepts the name when no other scene uses it or when it is unchanged;
                    // otherwise a warning is shown and false is returned.
                    if (nameInUse == null || config.Text == sceneViewModel.Name)
                    {
                        sceneViewModel.Name = config.Text;
                        hasRenameSucceeded = true;
                    }
                    else
                    {
                        await UserDialogs.AlertAsync(AppResources.SceneWithTheSameNameExists, AppResources.Warning);
                    }
                }
                return hasRenameSucceeded;
            }
            catch (Exception exp)
            {
                Logger.Current.Exception(nameof(RenameSceneGroupcastAsync), exp);
                throw;
            }
        }

        private async Task LoadControllerScenes(bool forceRead = false)
        {
            try
            {
                IsBusy = true;

                // The same early exits as the groupcast loader: no controller, or one of the two
                // excluded controller types, adds nothing.
                if (ActiveController == null)
                {
                    return;
                }

                if (ActiveController.Type == ControllerTypes.LuxEyeDali || ActiveController.Type == ControllerTypes.LuxEyeSwitch)
                {
                    return;
                }

                // Reads through the controller object, which fills
                // ControllerInfo.ControllerScenes.ControllerScenesList before the loop below reads
                // it.
                await ActiveController.ReadControllerScenesAsync(forceRead);

                foreach (KeyValuePair<int, Scene> controllerSceneModel in ActiveController.ControllerInfo.ControllerScenes.ControllerScenesList)
                {
                    // Flagged as a controller scene so that context actions and created-event
                    // matching treat it as coming from the controller.
                    controllerSceneModel.Value.IsControllerScene = true;
                    SceneList.Add(CreateSceneViewModel(controllerSceneModel.Value));
                }
            }
            catch (Exception exp)
            {
                Logger.Current.Exception(nameof(LoadControllerScenes), exp);
                throw;
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
