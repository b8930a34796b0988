/*
 * Defines messages about the active controller: switching to another controller, light level
 * changes, presentation mode and connection state. Each message only carries the values passed to
 * its constructor.
 */
using Syrovio.Bt.Core.Contracts;

namespace Syrovio.Bt.Core.Messages.CurrentController
{
    public class ActiveControllerChangedMessage
    {
        public IBleController ActiveController { get; }
        public IBleController PreviouslyActiveController { get; }
        /// <summary>
        /// Both the new and the previous controller are passed, so a handler can detach from the
        /// old one and attach to the new one. Either value may be null.
        /// </summary>
        public ActiveControllerChangedMessage(IBleController activeController, IBleController previouslyActiveController)
        {
            PreviouslyActiveController = previouslyActiveController;
            ActiveController = activeController;
        }
    }

    public class ControllerLightLevelChangedMessage
    {
        public IBleController Controller { get; }
        public byte LightLevel { get; }

        public ControllerLightLevelChangedMessage(IBleController controller, byte lightLevel)
        {
            Controller = controller;
            LightLevel = lightLevel;
        }
    }

    public class PresentationModeChangedMessage
    {
        public bool IsPresentationModeActive { get; }

        public PresentationModeChangedMessage(bool isPresentationModeActive)
        {
            IsPresentationModeActive = isPresentationModeActive;
        }
    }

    public class ControllerConnectionStateMessage
    {
        public IBleController BleController { get; }
        public ControllerState ControllerState { get; }
        /// <summary>
        /// Marks a drop that the sender reported as a lost connection, as opposed to an ordinary
        /// state change. It defaults to false.
        /// </summary>
        public bool HasLostConnection { get; }

        public ControllerConnectionStateMessage(IBleController bleController,
            ControllerState controllerState,
            bool hasLostConnection = false)
        {
            ControllerState = controllerState;
            BleController = bleController;
            HasLostConnection = hasLostConnection;
        }
    }
}
