/*
 * Lists controller errors by ErrorIndex, mutes or unmutes one asynchronously, and reports whether
 * an error is muted or present.
 */
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Errors;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Syrovio.Bt.Core.Contracts
{
    public interface IControllerErrorService
    {
        List<ErrorIndex> Errors { get; }

        Task MuteErrorAsync(ErrorIndex error, bool state);

        bool IsErrorMuted(ErrorIndex error);

        bool IsErrorPresent(ErrorIndex daliUartShortcut);
    }
}
