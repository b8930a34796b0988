/*
 * Describes a controller's connection state, with a flag for whether the connection was lost; all
 * values are set once.
 */
namespace Syrovio.Xamarin.Core.Messages.CurrentController
{
    using Contracts;

    public class ControllerConnectionStateMessage
    {
        public IBleController BleController { get; }
        public ControllerState ControllerState { get; }
        public bool HasLostConnection { get; }

        /// <summary>
        /// hasLostConnection defaults to false, so a caller reporting a dropped connection must
        /// pass true explicitly.
        /// </summary>
        public ControllerConnectionStateMessage(IBleController bleController, ControllerState controllerState, bool hasLostConnection = false)
        {
            this.ControllerState = controllerState;
            this.BleController = bleController;
            this.HasLostConnection = hasLostConnection;          
        }
    }
}
