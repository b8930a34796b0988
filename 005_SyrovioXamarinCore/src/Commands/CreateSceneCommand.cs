/*
 * Creates a named scene from the active controller's current light and tunable-white levels, then
 * announces it through the event aggregator. CanExecute allows this only with a connected
 * controller, checks the app type, and enforces a limit of 24 scenes per controller. Execute takes
 * one of two paths. In the control app or in demo mode the scene goes into the local scene store.
 * Otherwise it is written to the controller's own scene list and the controller info is persisted.
 * Both paths ask for a name first, and if that name already exists they ask before overwriting the
 * existing scene's levels.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Syrovio.Xamarin.Core.Common.Contracts;
using Syrovio.Xamarin.Core.Common.Services;
using Syrovio.Xamarin.Core.ControllerCommunication;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Scenes;
using Syrovio.Xamarin.Core.Contracts;
using Syrovio.Xamarin.Core.Contracts.Persistence;
using Syrovio.Xamarin.Core.Events;
using Syrovio.Xamarin.Core.Extensions;
using Syrovio.Xamarin.Core.Models.App;
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.Utils;
using Prism.Events;
using SQLite;
using Scene = Syrovio.Xamarin.Core.Models.App.Scene;
using LevelsData = Syrovio.Xamarin.Core.ControllerCommunication.BleParameterHandling.LevelsData;

namespace Syrovio.Xamarin.Core.Commands
{
    public class CreateSceneCommand : CommandBase
    {
        /// <summary>
        /// Both counts in CanExecute use this limit. With 23 scenes the command is enabled, and
        /// once a 24th exists it reports false.
        /// </summary>
        private const int MaxControllerSceneQuantity = 24;
        private readonly IBleControllerManager _controllerManager;
        private readonly IEventAggregator _eventAggregator;
        private readonly ISceneDataStore _sceneDataStore;
        private readonly IUserDialogs _userDialogs;
        private readonly bool _isControlApp;

        public CreateSceneCommand(IBleControllerManager controllerManager,
            IEventAggregator eventAggregator,
            ISceneDataStore sceneDataStore,
            IUserDialogs userDialogs,
            IAppInfo appInfo)
        {
            if (controllerManager == null)
            {
                throw new ArgumentNullException(nameof(controllerManager));
            }

            if (eventAggregator == null)
            {
                throw new ArgumentNullException(nameof(eventAggregator));
            }

            if (sceneDataStore == null)
            {
                throw new ArgumentNullException(nameof(sceneDataStore));
            }

            if (userDialogs == null)
            {
                throw new ArgumentNullException(nameof(userDialogs));
            }

            if (appInfo == null)
            {
                throw new ArgumentNullException(nameof(appInfo));
            }

            _controllerManager = controllerManager;
            _eventAggregator = eventAggregator;
            _sceneDataStore = sceneDataStore;
            _userDialogs = userDialogs;
            _isControlApp = appInfo.AppType == AppType.Control;
        }

        public override bool CanExecute()
        {
            var activeController = _controllerManager.ActiveController;
            // Without a connected controller there are no levels to read, so the command is
            // disabled.
            if (activeController == null || activeController.State == ControllerState.Offline)
            {
                return false;
            }

            // In the admin app, Dali and Switch controllers never get scenes from this command,
            // whatever their scene count.
            if (Syrovio.IsAdminApp)
            {
                if (activeController.Type == ControllerType.Dali ||
                    activeController.Type == ControllerType.Switch)
                {
                    return false;
                }
            }

            // The control app and demo mode count stored scenes for this controller id, reading
            // the count synchronously through Result. The other branch counts the list held on the
            // controller.
            if (_isControlApp || activeController.State == ControllerState.Demo)
            {
                if (_sceneDataStore.CountAllAsync(activeController.Id).Result >= MaxControllerSceneQuantity)
                {
                    return false;
                }
            }
            else
            {
                var controllerScenes = activeController.ControllerInfo.ControllerScenes;
                // Without a loaded ControllerScenes object there is no list to add to, so the
                // command stays disabled.
                if (controllerScenes == null)
                {
                    return false;
                }
                if (controllerScenes.ControllerScenesList.Count >= MaxControllerSceneQuantity)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// This method is async void, so failures from the create paths are caught here. Nothing is
        /// published unless a scene comes back.
        /// </summary>
        public override async void Execute()
        {
            if (!CanExecute())
            {
                return;
            }

            // Read once before any await, so the path choice and the flag reset below use the same
            // value.
            var isDemoMode = _controllerManager.ActiveController.State == ControllerState.Demo;
            Scene scene = null;

            try
            {
                if (_isControlApp || isDemoMode)
                {
                    scene = await CreateUserSceneAsync();
                }
                else
                {
                    scene = await CreateControllerSceneAsync();
                }
            }
            catch (Exception e)
            {
                Logger.Current.Exception($"CreateSceneCommand.Execute {AppResources.ErrorCreatingTheScene}", e);
                // Every failure is logged and shown, including SQLite errors rethrown by
                // CreateUserSceneAsync. The scene stays null, so the method returns without
                // publishing.
                await _userDialogs.ShowErrorDialogAsync(AppResources.ErrorCreatingTheScene, 2000);
            }

            if (scene == null)
            {
                return;
            }

            // A demo scene created in the control app is marked as not a controller scene before
            // subscribers receive it.
            if (isDemoMode && _isControlApp)
            {
                scene.IsControllerScene = false;
            }

            _eventAggregator.GetEvent<SceneCreatedEvent>().Publish(scene);
        }

        /// <summary>
        /// Returns null if the prompt is cancelled, the user declines the overwrite, or the
        /// controller rejects the new scene. Otherwise it returns the scene now held in the
        /// controller's list.
        /// </summary>
        private async Task<Scene> CreateControllerSceneAsync()
        {
            Scene scene = null;
            var sceneName = await RequestSceneNameAsync();

            scene = await CreateSceneAsync(sceneName);

            if (scene != null)
            {
                scene.IsControllerScene = true;
                var controllerInfo = _controllerManager.ActiveController.ControllerInfo;
                ControllerScenes controllerScenes = controllerInfo.ControllerScenes;
                // Names must match exactly. Entries whose Value is null never match.
                var demonstrationSceneExists = controllerScenes.ControllerScenesList.Any(x => x.Value?.Name == scene.Name);

                try
                {
                    if (demonstrationSceneExists)
                    {
                        if (await _userDialogs.ConfirmAsync(AppResources.WantToUpdateExistingScene, AppResources.Warning))
                        {
                            // An overwrite copies only LightLevel and TwLevel onto the existing
                            // entry, and that entry becomes the result. The published scene is
                            // therefore the controller's own object, not the new one.
                            Scene existingScene = controllerScenes.ControllerScenesList.First(x => x.Value?.Name == scene.Name).Value;
                            existingScene.LightLevel = scene.LightLevel;
                            existingScene.TwLevel = scene.TwLevel;

                            _userDialogs.ShowLoading();
                            await controllerScenes.UpdateSceneValuesAsync(existingScene);
                            scene = existingScene;
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else
                    {
                        _userDialogs.ShowLoading();
                        // A false result means the controller did not add the scene. Null is
                        // returned and the controller info is not persisted.
                        if (!await controllerScenes.AddSceneAsync(scene))
                        {
                            return null;
                        }
                    }

                    // Reached only after a successful add or update, so the stored controller info
                    // matches the scene list just changed.
                    await _controllerManager.UpdateControllerInfoInDataStoreAsync(controllerInfo);
                }
                finally
                {
                    // Runs on every exit from the try block, including both null returns and
                    // exceptions, so the loading indicator is always hidden.
                    _userDialogs.HideLoading();
                }
            }

            return scene;
        }

        private async Task<Scene> CreateUserSceneAsync()
        {
            var sceneName = await RequestSceneNameAsync();

            var scene = await CreateSceneAsync(sceneName);
            if (scene == null)
            {
                return null;
            }

            try
            {
                await _sceneDataStore.InsertAsync(scene);
                return scene;
            }
            catch (SQLiteException e)
            {
                // Only a SQLiteException whose message is exactly "Constraint" is handled, as a
                // duplicate name. Other SQLite errors are tracked and rethrown to Execute, and
                // non-SQLite exceptions pass straight through.
                if (e.Message != "Constraint")
                {
                    Track.TrackError(e, this.GetType().Name, nameof(CreateUserSceneAsync));
                    throw;
                }

                var isConfirmed = await _userDialogs.ConfirmAsync(AppResources.WantToUpdateExistingScene, title: AppResources.Warning);
                if (!isConfirmed)
                {
                    return null;
                }

                // The stored scene is found by the same controller id and name that collided. Only
                // its two levels are overwritten before saving.
                var demonstrationScene = await _sceneDataStore.GetSceneByName(scene.ControllerId, scene.Name);
                var existingScene = demonstrationScene;

                existingScene.LightLevel = scene.LightLevel;
                existingScene.TwLevel = scene.TwLevel;

                await _sceneDataStore.SaveOrUpdateAsync(existingScene);
                return existingScene;
            }
        }

        /// <summary>
        /// Builds an unsaved scene for the active controller. It returns null for a null or blank
        /// name, such as one from a cancelled prompt, or when there is no controller.
        /// </summary>
        private async Task<Scene> CreateSceneAsync(string sceneName)
        {
            var controller = _controllerManager.ActiveController;

            if (string.IsNullOrWhiteSpace(sceneName) || controller == null)
            {
                return null;
            }

            var scene = new Scene { Name = sceneName, ControllerId = controller.Id };

            // Tunable-white controllers supply both levels in one Levels read. Other controllers
            // read only LightLevel and store TwLevel as 0, so a plain controller at 128 gives
            // LightLevel 128 and TwLevel 0.
            if (controller.SupportsTunnableWhite)
            {
                LevelsData levels = await controller.Levels.GetAsync();
                scene.LightLevel = levels.LightLevel;
                scene.TwLevel = levels.TwLevel;
            }
            else
            {
                var lightLevel = await controller.LightLevel.GetAsync();
                scene.LightLevel = lightLevel;
                scene.TwLevel = 0;
            }
            return scene;
        }

        private async Task<string> RequestSceneNameAsync()
        {
            // Text starts empty and is read back after the prompt, so the entered name is expected
            // in config.Text.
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

            var isEntered = await InputUtils.RequestInputAsync(_userDialogs, config, 16);
            // A cancelled prompt yields null, which CreateSceneAsync turns into a null scene.
            return isEntered ? config.Text : null;
        }
    }
}
