/*
 * Returns the local system time (DateTime.Now) as the ICurrentTimeService implementation.
 */
using System;
using Syrovio.TFTBackend.Nfc2.Tag.Services.Contracts;

namespace Syrovio.TFTBackend.Nfc2.Tag.Services
{
    public class CurrentTimeService : ICurrentTimeService
    {
        public DateTime GetCurrentTime() => DateTime.Now;
    }
}
