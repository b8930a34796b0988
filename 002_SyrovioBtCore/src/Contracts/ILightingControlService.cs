/*
 * Sends LevelsData and LightCommandExtended payloads, the same types IBleController's
 * characteristic handlers carry.
 */
using Syrovio.Bt.Core.ControllerCommunication.BleParameterHandling;

namespace Syrovio.Bt.Core.Contracts
{
    public interface ILightingControlService
    {
        void SendLevels(LevelsData levelsData);
        void SendLightCommand(LightCommandExtended lightCommandExtended);
    }
}
