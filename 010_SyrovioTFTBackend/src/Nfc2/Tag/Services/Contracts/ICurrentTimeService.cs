/*
 * Supplies the current time as a DateTime through a single call.
 */
using System;

namespace Syrovio.TFTBackend.Nfc2.Tag.Services.Contracts
{
    public interface ICurrentTimeService
    {
        DateTime GetCurrentTime();
    }
}
