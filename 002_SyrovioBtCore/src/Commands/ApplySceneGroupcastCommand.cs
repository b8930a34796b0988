/*
 * Applies a stored four-group scene to the active BLE controller. Execute rejects a null scene and
 * then hands off to ApplySceneAsync, which picks one of two paths. A controller scene is recalled
 * on the controller by its index. A user scene is sent as level commands: one per group (1 to 4)
 * when grouping is enabled, otherwise a single broadcast built from group 1's values. Any failure
 * after the null check is logged and shown as an error dialog. Because Execute is async void,
 * callers cannot await it or observe its exceptions.
 */
using Acr.UserDialogs;
using Syrovio.Bt.Core.ControllerCommunication;
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Extensions;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.Models;
using Syrovio.Bt.Core.Models.App;
using Syrovio.Bt.Core.Models.Enums;
using Syrovio.Bt.Core.Resources;
using System;
using System.Threading.Tasks;

namespace Syrovio.Bt.Core.Commands
{
    public class ApplySceneGroupcastCommand : CommandBase<SceneGroupcast>
    {
        private readonly IUserDialogs _userDialogs;
        private readonly IBleControllerManager _controllerManager;

        public ApplySceneGroupcastCommand(IBleControllerManager controllerManager, IUserDialogs userDialogs)
        {
            _userDialogs = userDialogs ?? throw new ArgumentNullException(nameof(userDialogs));
            _controllerManager = controllerManager ?? throw new ArgumentNullException(nameof(controllerManager));
        }

        /// <summary>
        /// The null check throws before the try block, so that exception is not turned into a
        /// dialog and escapes the async void method.
        /// </summary>
        public override async void Execute(SceneGroupcast parameter)
        {
            if (parameter == null) throw new ArgumentNullException(nameof(parameter));

            try
            {
                await ApplySceneAsync(parameter);
            }
            catch (Exception exception)
            {
                Logger.Current.Exception(nameof(Execute), exception);
                await _userDialogs.ShowErrorDialogAsync(AppResources.ErrorApplyingScene);
            }
        }

        public override bool CanExecute(SceneGroupcast parameter)
        {
            return parameter != null;
        }

        private async Task ApplySceneAsync(SceneGroupcast scene)
        {
            Logger.Current.Debug($">>>>> ApplySceneCommand: {scene.Name} <<<<<");
            var controller = _controllerManager.ActiveController;
            var groupManager = controller.GroupsManager;

            // Controller scenes already live on the controller, so only a recall is needed; user
            // scenes carry their own level arrays, which must be pushed out.
            if (scene.IsControllerScene)
            {
                await ApplyControllerSceneAsync(scene, controller);
            }
            else
            {
                await ApplyUserSceneAsync(scene, controller, groupManager);
            }
        }

        private static async Task ApplyControllerSceneAsync(SceneGroupcast scene, IBleController controller)
        {
            // Only the scene index is sent here; the scene's LightLevels and TwLevels arrays are
            // not used on this path.
            await controller.ControllerInfo.ControllerScenesGroupcast.RecallScene(scene.Index);
        }

        private async Task ApplyUserSceneAsync(SceneGroupcast scene, IBleController controller, GroupManager groupManager)
        {
            // Grouping decides whether each group gets its own values or group 1's values go to
            // every device at once.
            if (controller.IsGroupingEnabled)
            {
                await SetAllActiveGroupsAsync(scene, groupManager, controller);
            }
            else
            {
                await SetGroup1StatusAsBroadcast(scene, controller);
            }
        }

        private async Task SetGroup1StatusAsBroadcast(SceneGroupcast scene, IBleController controller)
        {
            if (controller.IsTunableWhiteCmdSupported)
            {
                // Only index 0 of each array is used, so values stored for groups 2 to 4 are
                // ignored when grouping is off.
                var levelsData = new LevelsData
                {
                    TwLevel = scene.TwLevels[0],
                    ChangeTw = scene.TwLevels[0].Equals(0),
                    LightLevel = scene.LightLevels[0],
                    CmdType = FieldDeviceCmdType.Broadcast,
                    Address = 0
                };
                await controller.Levels.SetAsync(levelsData);
            }
            else
            {
                // Without tunable-white support, only the light level is sent and the scene's TW
                // values are dropped.
                await controller.LightLevel.SetAsync(scene.LightLevels[0]);
            }
        }

        private static async Task SetAllActiveGroupsAsync(SceneGroupcast scene, GroupManager groupManager, IBleController controller)
        {
            // Walks the group enum from GroupId1 to GroupId4 by incrementing it, which relies on
            // those enum values being consecutive.
            for (var groupId = GroupIdType.GroupId1; groupId <= GroupIdType.GroupId4; groupId++)
            {
                // GroupId1 is mapped to index 0 explicitly; every other group uses its numeric
                // value minus one, so a group whose value is 3 reads index 2. Each level array
                // must have an entry at the highest index produced.
                var currGroupIndex = groupId == GroupIdType.GroupId1 ? 0 : (int)groupId - 1;

                if (controller.IsTunableWhiteCmdSupported)
                {
                    var levelsData = new LevelsData
                    {
                        TwLevel = scene.TwLevels[currGroupIndex],
                        ChangeTw = scene.TwLevels[currGroupIndex].Equals(0),
                        LightLevel = scene.LightLevels[currGroupIndex],
                        CmdType = FieldDeviceCmdType.Groupcast,
                        Address = (byte)groupId
                    };
                    // Each group is awaited in turn, so an exception from one group stops the
                    // groups after it and surfaces in Execute's catch.
                    await controller.Levels.SetAsync(levelsData);
                }
                else
                {
                    // This call carries no group address, so each pass sends only that group's
                    // light level.
                    await controller.LightLevel.SetAsync(scene.LightLevels[currGroupIndex]);
                }
            }
        }
    }
}
