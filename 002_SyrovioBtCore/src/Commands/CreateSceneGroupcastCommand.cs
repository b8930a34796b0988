/*
 * Creates a four-group scene from each group's current light and tunable-white status on the
 * active controller. The flow mirrors the single-level scene command, but levels come from
 * LightStatusGroups.GetGroupsStatusAsync. Scenes are stored either in the groupcast scene store or
 * in the controller's ControllerScenesGroupcast list, and are published through
 * SceneGroupcastCreatedEvent. Only the app type chooses local or controller storage; demo mode is
 * not consulted. If the group status cannot be read, the user sees an error dialog and nothing is
 * created.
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
    public class CreateSceneGroupcastCommand : CommandBase
    {
        /// <summary>
        /// The 24-scene cap is applied both to the local groupcast store count and to the
        /// controller's groupcast scene list.
        /// </summary>
        private const int MaxControllerSceneQuantity = 24;

        private readonly IBleControllerManager _controllerManager;
        private readonly IEventAggregator _eventAggregator;
        private readonly ISceneGroupcastDataStore _sceneGroupcastDataStore;
        private readonly IUserDialogs _userDialogs;
        private readonly bool _isControlApp;

        public CreateSceneGroupcastCommand(IBleControllerManager controllerManager, IEventAggregator eventAggregator, ISceneGroupcastDataStore sceneGroupcastDataStore, IUserDialogs userDialogs, IAppInfo appInfo)
        {
            if (controllerManager == null) throw new ArgumentNullException(nameof(controllerManager));
            if (eventAggregator == null) throw new ArgumentNullException(nameof(eventAggregator));
            if (sceneGroupcastDataStore == null) throw new ArgumentNullException(nameof(sceneGroupcastDataStore));
            if (userDialogs == null) throw new ArgumentNullException(nameof(userDialogs));
            if (appInfo == null) throw new ArgumentNullException(nameof(appInfo));

            _controllerManager = controllerManager;
            _eventAggregator = eventAggregator;
            _sceneGroupcastDataStore = sceneGroupcastDataStore;
            _userDialogs = userDialogs;
            _isControlApp = appInfo.AppType == AppType.Control;
        }

        public override bool CanExecute()
        {
            var activeController = _controllerManager.ActiveController;
            if (activeController == null || activeController.State == ControllerState.Offline)
            {
                return false;
            }

            if (Syrovio.IsAdminApp)
            {
                if (activeController.Type == ControllerTypes.LuxEyeDali || activeController.Type == ControllerTypes.LuxEyeSwitch) return false;
            }

            // Unlike the single-level command, demo mode does not redirect to the local store
            // here, so outside the control app the controller's list is counted even in demo.
            if (_isControlApp)
            {
                if (IsMaxNumberOfScenesReachedInDataStore())
                {
                    return false;
                }
            }
            else
            {
                var controllerScenes = activeController.ControllerInfo.ControllerScenesGroupcast;

                // A missing groupcast scene list disables creation.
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
                // CanExecute is synchronous, so it blocks on the async count; 24 or more stored
                // scenes disables the command.
                if (_sceneGroupcastDataStore.CountAllAsync(activeController.Id).Result >= MaxControllerSceneQuantity)
                {
                    return true;
                }
            }
            catch (Exception exception)
            {
                // The log tag and the rethrow match the single-level command, so this exception
                // also escapes Execute's CanExecute check.
                Logger.Current.Exception("CreateSceneCommand-CanExecute", exception);
                throw;
            }

            return false;
        }

        public override async void Execute()
        {
            if (!CanExecute())
            {
                // Every reason CanExecute can fail produces this same max-scenes message.
                await _userDialogs.ShowErrorDialogAsync(string.Format(AppResources.ErrorMaxNumberOfScenesReached, MaxControllerSceneQuantity));
                return;
            }

            try
            {
                await ExecuteGroupcastScene();
            }
            catch (Exception exception)
            {
                // The log message is prefixed with the single-level command's class name.
                Logger.Current.Exception($"{nameof(CreateSceneCommand)}.{nameof(Execute)} {AppResources.ErrorCreatingTheScene}", exception);
                await _userDialogs.ShowErrorDialogAsync(AppResources.ErrorCreatingTheScene);
            }
        }

        private async Task ExecuteGroupcastScene()
        {
            SceneGroupcast sceneGroupcast;

            if (_isControlApp)
            {
                sceneGroupcast = await CreateGroupcastUserSceneAsync();
            }
            else
            {
                sceneGroupcast = await CreateGroupcastControllerSceneAsync();
            }

            if (sceneGroupcast == null) return;

            // In the control app, scenes are always published as non-controller scenes.
            if (_isControlApp)
            {
                sceneGroupcast.IsControllerScene = false;
            }

            _eventAggregator.GetEvent<SceneGroupcastCreatedEvent>().Publish(sceneGroupcast);
        }

        private async Task<SceneGroupcast> CreateGroupcastControllerSceneAsync()
        {           
            var sceneName = await RequestSceneNameAsync();
            var sceneGroupcast = await CreateGroupcastSceneAsync(sceneName);

            if (sceneGroupcast != null)
            {
                sceneGroupcast.IsControllerScene = true;

                var controllerInfo = _controllerManager.ActiveController.ControllerInfo;
                var controllerScenes = controllerInfo.ControllerScenesGroupcast;
                // Names are matched exactly, and entries with a null Value are skipped.
                var existingScene = controllerScenes.ControllerScenesList.Any(x => x.Value?.Name == sceneGroupcast.Name);

                try
                {
                    if (existingScene)
                    {
                        var result = await _userDialogs.ConfirmAsync(AppResources.WantToUpdateExistingScene, AppResources.Warning);

                        if (result)
                        {
                            var existingSceneValue = controllerScenes.ControllerScenesList.First(x => x.Value?.Name == sceneGroupcast.Name).Value;

                            //Updating values from existing scene
                            sceneGroupcast.LightLevels.CopyTo(existingSceneValue.LightLevels, 0);
                            sceneGroupcast.TwLevels.CopyTo(existingSceneValue.TwLevels, 0);

                            _userDialogs.ShowLoading();

                            // The existing scene object is sent to the controller, and after the
                            // update it replaces the scene that is returned.
                            await controllerScenes.UpdateSceneValuesAsync(existingSceneValue);

                            sceneGroupcast = existingSceneValue;
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else
                    {
                        _userDialogs.ShowLoading();

                        var isAdded = await controllerScenes.AddSceneAsync(sceneGroupcast);

                        if (!isAdded)
                        {
                            // A failed add returns null before the controller info is saved.
                            return null;
                        }
                    }

                    // Controller info is saved only after an update or add has completed.
                    await _controllerManager.UpdateControllerInfoInDataStoreAsync(controllerInfo);
                }
                finally
                {
                    _userDialogs.HideLoading();
                }
            }

            return sceneGroupcast;
        }

        private async Task<SceneGroupcast> CreateGroupcastUserSceneAsync()
        {
            var sceneName = await RequestSceneNameAsync();
            var sceneGroupcast = await CreateGroupcastSceneAsync(sceneName);

            if (sceneGroupcast == null)
            {
                return null;
            }

            try
            {
                // A duplicate name is detected through the store's constraint error rather than by
                // an earlier lookup.
                await _sceneGroupcastDataStore.InsertAsync(sceneGroupcast);
                return sceneGroupcast;
            }
            catch (SQLiteException exception)
            {
                // Errors other than a constraint violation are tracked and rethrown to Execute's
                // error dialog.
                if (exception.Result != SQLite3.Result.Constraint)
                {
                    Track.TrackError(exception, GetType().Name, nameof(CreateGroupcastUserSceneAsync));
                    throw;
                }

                //The scene's name already exists

                var result = await _userDialogs.ConfirmAsync(AppResources.WantToUpdateExistingScene, AppResources.Warning);

                //Should rename or owerwrite?
                if (result)
                {
                    var existingScene = await _sceneGroupcastDataStore.GetSceneByName(sceneGroupcast.ControllerId, sceneGroupcast.Name);

                    //Updating values from existing scene
                    existingScene.SetContent(sceneGroupcast.LightLevels, sceneGroupcast.TwLevels);
                    
                    await _sceneGroupcastDataStore.SaveOrUpdateAsync(existingScene);
                    return existingScene;
                }
            }

            // Reached when the user declines to overwrite an existing name.
            return null;
        }

        private async Task<SceneGroupcast> CreateGroupcastSceneAsync(string sceneName)
        {           
           var activeController = _controllerManager.ActiveController;
        
            // A blank name or no controller returns null before the controller is queried.
            if (string.IsNullOrWhiteSpace(sceneName) || activeController == null)
            {
                return null;
            }

            var newSceneGroupcast = new SceneGroupcast
            {
                Name = sceneName,
                ControllerId = activeController.Id
            };


            if (activeController.IsTunableWhiteCmdSupported)
            {
                // The tuple is deconstructed; if the values were not retrieved, an error dialog is
                // shown and null is returned, and Execute then ends without a second dialog.
                var (isValuesRetrieved, lightIntensityStatusValues, tunableWhiteStatusValues) = await activeController.LightStatusGroups.GetGroupsStatusAsync();

                if (isValuesRetrieved)
                {
                    newSceneGroupcast.SetContent(lightIntensityStatusValues, tunableWhiteStatusValues);
                }
                else
                {
                    await _userDialogs.ShowErrorDialogAsync(AppResources.ErrorCreatingTheScene);
                    return null;
                }       
            }
            else
            {
                // The same group status call is made, but its TW values are discarded.
                var (isValuesRetrieved, lightIntensityStatusValues, tunableWhiteStatusValues) = await activeController.LightStatusGroups.GetGroupsStatusAsync();
                // A new ushort array holds four zeros, one TW level per group.
                var defaultTwValues = new ushort[4]; //TW values should be 0

                if (isValuesRetrieved)
                {
                    newSceneGroupcast.SetContent(lightIntensityStatusValues, defaultTwValues);
                }
                else
                {
                    await _userDialogs.ShowErrorDialogAsync(AppResources.ErrorCreatingTheScene);
                    return null;
                }
            }
            
            return newSceneGroupcast;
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
                Placeholder = AppResources.SaveSceneNamePalaceHolder,
            };

            // Returns the entered text when the prompt is accepted and null when it is cancelled.
            var result = await InputUtils.RequestInputAsync(_userDialogs, config, 16);

            return result ? config.Text : null;
        }
    }
}
