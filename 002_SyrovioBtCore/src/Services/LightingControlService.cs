/*
 * Forwards light levels and light commands to the active Bluetooth controller through value
 * samplers, each wrapping one of the controller's SetAsync setters. Which level sampler exists
 * depends on whether the controller supports the tunable-white command at the moment the samplers
 * are built. They are built at construction and again whenever the active controller reports
 * Online. Sends are skipped while the controller state is Unknown, and write errors are tracked
 * rather than thrown.
 */
using System;
using Prism.Events;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.ControllerCommunication;
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;
using Syrovio.Bt.Core.Events;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.Messages.CurrentController;

namespace Syrovio.Bt.Core.Services
{
    public class LightingControlService : ILightingControlService
    {
        private ValueSampler<byte> _lightLevelValueSampler;
        private ValueSampler<LevelsData> _levelValueSampler;
        private ValueSampler<LightCommandExtended> _lightStateValueSampler;

        private readonly IBleControllerManager _bleControllerManager;

        public LightingControlService(IBleControllerManager bleControllerManager, IEventAggregator eventAggregator)
        {
            _bleControllerManager = bleControllerManager;

            InitializeSamplers();

            eventAggregator.GetEvent<ActiveControllerConnectionStateEvent>().Subscribe(OnActiveControllerConnectionChanged);
        }

        /// <summary>
        /// Tunable-white controllers receive the full LevelsData; all others receive only its
        /// LightLevel byte through the light-level setter.
        /// </summary>
        public async void SendLevels(LevelsData levelsData)
        {
            if (_bleControllerManager.ActiveController.State == Contracts.ControllerState.Offline)
            {
                return;
            }

            try
            {
                // write levels command only supported for tunable white bulbs
                if (_bleControllerManager.ActiveController.IsTunableWhiteCmdSupported)
                {
                    await _levelValueSampler.EnqueueWrite(levelsData);
                    return;
                }

                // write corresponding lcmd
                await _lightLevelValueSampler.EnqueueWrite(levelsData.LightLevel);
            }
            catch (Exception exception)
            {
                exception.TrackError(GetType().Name, nameof(SendLevels));
            }
        }

        public async void SendLightCommand(LightCommandExtended lightCommandExtended)
        {
            if (_bleControllerManager.ActiveController.State == Contracts.ControllerState.Offline)
            {
                return;
            }

            try
            {
                await _lightStateValueSampler.EnqueueWrite(lightCommandExtended);
            }
            catch (Exception exception)
            {
                exception.TrackError(GetType().Name, nameof(SendLightCommand));
            }
        }

        /// <summary>
        /// Binds new samplers to whichever controller is active now; only the level sampler
        /// matching IsTunableWhiteCmdSupported is created, while the light-command sampler is
        /// always rebuilt.
        /// </summary>
        private void InitializeSamplers()
        {
            var controller = _bleControllerManager.ActiveController;
            if (controller.IsTunableWhiteCmdSupported)
            {
                _levelValueSampler = new ValueSampler<LevelsData>(controller.Levels.SetAsync, 2000);
            }
            else
            {
                _lightLevelValueSampler = new ValueSampler<byte>(controller.LightLevel.SetAsync, 2000);
            }

            _lightStateValueSampler = new ValueSampler<LightCommandExtended>(controller.LightCommand.SetAsync, 2000);
        }

        /// <summary>
        /// Rebuilding on Online ties the samplers to the controller that just connected; other
        /// states leave the current samplers in place.
        /// </summary>
        private void OnActiveControllerConnectionChanged(ControllerConnectionStateMessage controllerConnectionStateMessage)
        {
            if (controllerConnectionStateMessage.ControllerState == Contracts.ControllerState.Online)
            {
                InitializeSamplers();
            }
        }
    }
}
