/*
 * Reports a switch of active controller, holding both the new and the previous one.
 */
namespace Syrovio.Xamarin.Core.Messages.CurrentController
{
    using Contracts;

    public class ActiveControllerChangedMessage
    {
        /// <summary>
        /// Parameter order is new controller first, previous second; both are IBleController, so
        /// swapping them at a call site still compiles.
        /// </summary>
        public ActiveControllerChangedMessage(IBleController activeController, IBleController previouslyActiveController)
        {
            this.PreviouslyActiveController = previouslyActiveController;
            this.ActiveController = activeController;
        }

        public IBleController ActiveController { get; }
        public IBleController PreviouslyActiveController { get; }
    }
}
