/*
 * Pairs a controller with a light level held as a byte, so values run from 0 to 255.
 */
namespace Syrovio.Xamarin.Core.Messages.CurrentController
{
    using Contracts;

    public class ControllerLightLevelChangedMessage
    {
        public IBleController Controller { get; }
        public byte LightLevel { get; }

        public ControllerLightLevelChangedMessage(IBleController controller, byte lightLevel)
        {
            this.Controller = controller;
            this.LightLevel = lightLevel;
        }
    }
}
