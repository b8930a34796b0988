/*
 * A command that sends a saved Scene's levels to the active Bluetooth controller. Execute rejects
 * a null scene and then runs ApplySceneAsync. Any failure is logged and shown to the user as an
 * error dialog. A controller with tunable white gets one combined levels write; any other
 * controller gets only its light level.
 */
using System;


using System.Threading.Tasks;
using Acr.UserDialogs;
using Syrovio.Xamarin.Core.Contracts;
using Syrovio.Xamarin.Core.Extensions;
using Syrovio.Xamarin.Core.Models.App;
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.Common.Services;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameterHandling;

namespace Syrovio.Xamarin.Core.Commands
{
    public class ApplySceneCommand : CommandBase<Scene>
    {
        private readonly IUserDialogs _userDialogs;
        private readonly IBleControllerManager _controllerManager;

        public ApplySceneCommand(IBleControllerManager controllerManager, IUserDialogs userDialogs)
        {
            _userDialogs = userDialogs ?? throw new ArgumentNullException(nameof(userDialogs));
            _controllerManager = controllerManager ?? throw new ArgumentNullException( nameof(controllerManager));
        }

        /// <summary>
        /// The null check sits outside the try, so a null scene is not reported through the error
        /// dialog. Failures during the await are caught below, because an async void method gives
        /// its caller no task to observe.
        /// </summary>
        public override async void Execute(Scene parameter)
        {
            if (parameter == null)
                throw new ArgumentNullException(nameof(parameter));

            try
            {
                await ApplySceneAsync(parameter);
            }
            catch (Exception e)
            {
                Logger.Current.Exception(nameof(Execute), e);
                // The 2000 is passed unchanged to the dialog helper together with the localized
                // error text.
                await _userDialogs.ShowErrorDialogAsync(AppResources.ErrorApplyingScene, 2000);
            }
        }

        public override bool CanExecute(Scene parameter)
        {
            // This check is also what the base class calls for a valid parameter, unless
            // ObservesCanExecute has replaced it.
            return parameter != null;
        }

        #region -- private memebers --

        private async Task ApplySceneAsync(Scene scene)
        {
            Logger.Current.Debug($">>>>> {nameof(ApplySceneCommand)}: {scene.Name} <<<<<");
            IBleController controller = _controllerManager.ActiveController;

            if (controller.SupportsTunnableWhite)
            {
                // ChangeTw is true exactly when TwLevel equals 0. For example, TwLevel 0 gives
                // ChangeTw true and TwLevel 300 gives false; LightLevel is copied as it is.
                var levelsData = new LevelsData
                {
                    TwLevel = scene.TwLevel,
                    ChangeTw = scene.TwLevel.Equals((ushort)0),
                    LightLevel = scene.LightLevel
                };
                await (controller).Levels.SetAsync(levelsData);
            }
            else
            {
                await (controller).LightLevel.SetAsync(scene.LightLevel);
            }
        }
        #endregion
    }
}
