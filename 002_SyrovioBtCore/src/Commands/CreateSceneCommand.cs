/*
 * Creates a single-level scene from the active controller's current light level and, where
 * supported, its tunable-white level. CanExecute requires a controller that exists and is not
 * offline, blocks two controller types in the admin app, and enforces a 24-scene cap. The cap is
 * counted in the local scene store in the control app or in demo mode, and in the controller's own
 * scene list otherwise. Execute re-checks CanExecute, asks for a name, reads the levels, and then
 * either inserts the scene locally or adds it to the controller and saves the controller info. On
 * a name clash the user can overwrite the existing scene. The created or updated scene is
 * published through SceneCreatedEvent.
 */
using Acr.UserDialogs;
using Syrovio.Bt.Core.ControllerCommunication;
using Syrovio.Bt.Core.ControllerCommunication.Controller;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Contracts.Persistence;
using Syrovio.Bt.Core.Events;
using Syrovio.Bt.Core.Extensions;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.Models;
using Syrovio.Bt.Core.Models.App;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Utils;
using Prism.Events;
using SQLite;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Syrovio.Bt.Core.Commands
{
    public class CreateSceneCommand : CommandBase
    {
        /// <summary>
        /// The same cap applies to both the local store count and the controller's scene list, and
        /// it is also placed into the limit error message.
        /// </summary>
        private const int MaxControllerSceneQuantity = 24;

        private readonly IBleControllerManager _controllerManager;
        private readonly IEventAggregator _eventAggregator;
        private readonly ISceneDataStore _sceneDataStore;
        private readonly IUserDialogs _userDialogs;
        /// <summary>
        /// Read once at construction, so the app type cannot change the storage path afterwards.
        /// </summary>
        private readonly bool _isControlApp;

        public CreateSceneCommand(IBleControllerManager controllerManager, IEventAggregator eventAggregator, ISceneDataStore sceneDataStore, IUserDialogs userDialogs, IAppInfo appInfo)
        {
            if (controllerManager == null) throw new ArgumentNullException(nameof(controllerManager));
            if (eventAggregator == null) throw new ArgumentNullException(nameof(eventAggregator));
            if (sceneDataStore == null) throw new ArgumentNullException(nameof(sceneDataStore));
            if (userDialogs == null) throw new ArgumentNullException(nameof(userDialogs));
            if (appInfo == null) throw new ArgumentNullException(nameof(appInfo));

            _controllerManager = controllerManager;
            _eventAggregator = eventAggregator;
            _sceneDataStore = sceneDataStore;
            _userDialogs = userDialogs;
            _isControlApp = appInfo.AppType == AppType.Control;
        }

        public override bool CanExecute()
        {
            var activeController = _controllerManager.ActiveController;

            // No controller, or an offline one, disables creation before any count is taken.
            if (activeController == null || activeController.State == ControllerState.Offline)
            {
                return false;
            }

            if (Syrovio.IsAdminApp)
            {
                // In the admin app these two controller types cannot create scenes.
                if (activeController.Type == ControllerTypes.LuxEyeDali || activeController.Type == ControllerTypes.LuxEyeSwitch) return false;
            }

            // Demo mode uses the local store even outside the control app, and ExecuteScene
            // follows the same split.
            if (_isControlApp || activeController.State == ControllerState.Demo)
            {
                if (IsMaxNumberOfScenesReachedInDataStore())
                {
                    return false;
                }
            }
            else
            {
                var controllerScenes = activeController.ControllerInfo.ControllerScenes;

                // A missing scene list disables creation rather than letting the count below
                // throw.
                if (controllerScenes == null) return false;

                if (controllerScenes.ControllerScenesList.Count >= MaxControllerSceneQuantity)
                {
                    return false;
                }
            }

            return true;
        }

        private bool IsMaxNumberOfScenesReachedInDataStore()
        {
            var activeController = _controllerManager.ActiveController;

            try
            {
                // CanExecute is synchronous, so the async count is waited on with Result; a count
                // of 24 or more disables creation.
                if (_sceneDataStore.CountAllAsync(activeController.Id).Result >= MaxControllerSceneQuantity)
                {
                    return true;
                }
            }
            catch (Exception exception)
            {
                Logger.Current.Exception("CreateSceneCommand-CanExecute", exception);
                // The exception is rethrown, so it escapes CanExecute. Execute calls CanExecute
                // outside its try block, so the exception also escapes Execute.
                throw;
            }

            return false;
        }

        public override async void Execute()
        {
            // Every false result from CanExecute shows the max-scenes message, including a missing
            // or offline controller.
            if (!CanExecute())
            {
                await _userDialogs.ShowErrorDialogAsync(string.Format(AppResources.ErrorMaxNumberOfScenesReached, MaxControllerSceneQuantity));
                return;
            }

            // Demo state is read once here and passed down, so the storage choice and the
            // IsControllerScene override agree.
            var isDemoMode = _controllerManager.ActiveController.State == ControllerState.Demo;

            try 
            {
                await ExecuteScene(isDemoMode);
            }
            catch (Exception exception)
            {
                Logger.Current.Exception($"{nameof(CreateSceneCommand)}.{nameof(Execute)} {AppResources.ErrorCreatingTheScene}", exception);
                await _userDialogs.ShowErrorDialogAsync(AppResources.ErrorCreatingTheScene);
            }
        }

        private async Task ExecuteScene(bool isDemoMode)
        {
            Scene scene;

            if (_isControlApp || isDemoMode)
            {
                scene = await CreateUserSceneAsync();
            }
            else
            {
                scene = await CreateControllerSceneAsync();
            }

            // Null covers a cancelled or blank name, a declined overwrite, and a failed add; in
            // each case nothing is published.
            if (scene == null) return;

            // In demo mode in the control app, the scene is marked as a non-controller scene
            // before it is published.
            if (isDemoMode && _isControlApp)
            {
                scene.IsControllerScene = false;
            }

            _eventAggregator.GetEvent<SceneCreatedEvent>().Publish(scene);
        }

        private async Task<Scene> CreateControllerSceneAsync()
        {           
            var sceneName = await RequestSceneNameAsync();

            var scene = await CreateSceneAsync(sceneName);

            if (scene != null)
            {
                scene.IsControllerScene = true;

                var controllerInfo = _controllerManager.ActiveController.ControllerInfo;
                var controllerScenes = controllerInfo.ControllerScenes;
                // Names are compared exactly, and list entries with a null Value are skipped.
                var existingScene = controllerScenes.ControllerScenesList.Any(x => x.Value?.Name == scene.Name);

                try 
                {
                    if (existingScene)
                    {
                        var result = await _userDialogs.ConfirmAsync(AppResources.WantToUpdateExistingScene, AppResources.Warning);

                        if (result)
                        {
                            // This cannot come up empty, because Any just matched the same
                            // predicate.
                            var existingSceneValue = controllerScenes.ControllerScenesList.First(x => x.Value?.Name == scene.Name).Value;

                            //Updating values from existing scene
                            existingSceneValue.LightLevel = scene.LightLevel;
                            existingSceneValue.TwLevel = scene.TwLevel;

                            // The loading indicator appears only after the confirm dialog closes.
                            // The finally block hides it on every path, including the declined and
                            // failed-add returns where it was never shown.
                            _userDialogs.ShowLoading();

                            await controllerScenes.UpdateSceneValuesAsync(existingSceneValue);

                            // The returned object becomes the controller's existing scene
                            // instance, so subscribers receive that instance rather than the newly
                            // built one.
                            scene = existingSceneValue;
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else
                    {
                        _userDialogs.ShowLoading();

                        var isAdded = await controllerScenes.AddSceneAsync(scene);

                        if (!isAdded)
                        {
                            // A failed add returns before the controller info is saved.
                            return null;
                        }
                    }

                    // Controller info is saved only after a successful update or add.
                    await _controllerManager.UpdateControllerInfoInDataStoreAsync(controllerInfo);
                }
                finally
                {
                    _userDialogs.HideLoading();
                }
            }

            return scene;
        }

        private async Task<Scene> CreateUserSceneAsync()
        {
            var sceneName = await RequestSceneNameAsync();

            var scene = await CreateSceneAsync(sceneName);
            
            if (scene == null) return null;

            try
            {
                // Duplicate detection relies on the store rejecting the insert with a constraint
                // error.
                await _sceneDataStore.InsertAsync(scene);
                return scene;
            }
            catch (SQLiteException exception)
            {
                // Only constraint violations are treated as a name clash; any other SQLite error
                // is tracked and rethrown to Execute's catch.
                if (exception.Result != SQLite3.Result.Constraint)
                {
                    Track.TrackError(exception, GetType().Name, nameof(CreateUserSceneAsync));
                    throw;
                }

                //The scene's name already exists

                var result = await _userDialogs.ConfirmAsync(AppResources.WantToUpdateExistingScene, AppResources.Warning);

                //Should rename or owerwrite?
                if (result)
                {
                    // The existing row is found by controller id and name, and only its light and
                    // TW levels are overwritten.
                    var existingScene = await _sceneDataStore.GetSceneByName(scene.ControllerId, scene.Name);

                    //Updating values from existing scene
                    existingScene.LightLevel = scene.LightLevel;
                    existingScene.TwLevel = scene.TwLevel;

                    await _sceneDataStore.SaveOrUpdateAsync(existingScene);
                    return existingScene;
                }
            }

            // Reached only when the user declines to overwrite a clashing name.
            return null;
        }

        private async Task<Scene> CreateSceneAsync(string sceneName)
        {           
            var activeController = _controllerManager.ActiveController;

            // A blank or whitespace name, or no controller, yields null without reading any
            // levels.
            if (string.IsNullOrWhiteSpace(sceneName) || activeController == null)
            {
                return null;
            }

            var newScene = new Scene
            {
                Name = sceneName,
                ControllerId = activeController.Id
            };
            
            if (activeController.IsTunableWhiteCmdSupported)
            {
                // Only Item2 of the returned tuple is used as the level data; Item1 is ignored.
                var levelsDataRaw = await activeController.Levels.GetAsync();
                var levelsData = levelsDataRaw.Item2;

                newScene.LightLevel = levelsData.LightLevel;
                newScene.TwLevel = levelsData.TwLevel;
            }
            else
            {
                var lightLevelRaw = await activeController.LightLevel.GetAsync();
                var lightLevel = lightLevelRaw.Item2;

                newScene.LightLevel = lightLevel;
                // Controllers without tunable-white support always store a TW level of 0.
                newScene.TwLevel = 0;
            }
            
            return newScene;
        }

        private async Task<string> RequestSceneNameAsync()
        {
            var config = new PromptConfig
            {
                Text = string.Empty,
                Title = AppResources.SaveSceneTitle,
                CancelText = AppResources.Cancel,
                InputType = InputType.Name,
                OkText = AppResources.CreateScene,
                Message = AppResources.SaveSceneDescription,
                Placeholder = AppResources.SaveSceneNamePalaceHolder
            };

            // Returns config.Text when the prompt is accepted and null when it is cancelled.
            var result = await InputUtils.RequestInputAsync(_userDialogs, config, 16);
            
            return result ? config.Text : null;
        }
    }
}
