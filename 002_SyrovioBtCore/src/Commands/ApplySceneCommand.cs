/*
 * Applies a saved scene to the active BLE controller. Execute checks the scene for null, then
 * awaits ApplySceneAsync; any exception from that call is logged and shown to the user as an error
 * dialog instead of being rethrown. ApplySceneAsync sends either a combined levels write or a
 * single light-level write, depending on whether the controller supports the tunable-white
 * command.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Extensions;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.Models.App;
using Syrovio.Bt.Core.Resources;

namespace Syrovio.Bt.Core.Commands
{
    public class ApplySceneCommand : CommandBase<Models.App.Scene>
    {
        private readonly IUserDialogs _userDialogs;
        private readonly IBleControllerManager _controllerManager;

        public ApplySceneCommand(IBleControllerManager controllerManager, IUserDialogs userDialogs)
        {
            _userDialogs = userDialogs ?? throw new ArgumentNullException(nameof(userDialogs));
            _controllerManager = controllerManager ?? throw new ArgumentNullException(nameof(controllerManager));
        }

        /// <summary>
        /// The null check sits outside the try block, so a null scene is not turned into the error
        /// dialog.
        /// </summary>
        public override async void Execute(Models.App.Scene parameter)
        {
            if (parameter == null)
            {
                throw new ArgumentNullException(nameof(parameter));
            }

            try
            {
                await ApplySceneAsync(parameter);
            }
            catch (Exception ex)
            {
                Logger.Current.Exception(nameof(Execute), ex);
                await _userDialogs.ShowErrorDialogAsync(AppResources.ErrorApplyingScene);
            }
        }

        public override bool CanExecute(Models.App.Scene parameter)
        {
            return parameter != null;
        }

        private async Task ApplySceneAsync(Models.App.Scene scene)
        {
            Logger.Current.Debug($">>>>> {nameof(ApplySceneCommand)}: {scene.Name} <<<<<");
            var controller = _controllerManager.ActiveController;
            if (controller.IsTunableWhiteCmdSupported)
            {
                var levelsData = new LevelsData {
                    TwLevel = scene.TwLevel,
                    ChangeTw = scene.TwLevel.Equals((ushort)0),
                    LightLevel = scene.LightLevel
                };
                await controller.Levels.SetAsync(levelsData);
            }
            else
            {
                // On controllers without the tunable-white command only the light level is sent,
                // and TwLevel is ignored.
                await controller.LightLevel.SetAsync((byte) scene.LightLevel);
            }
        }
    }
}
