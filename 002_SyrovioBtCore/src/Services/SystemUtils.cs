/*
 * Wraps ISystemUtils with an inverted flag: activate true passes false to PreventControllerSleep,
 * and false passes true.
 */
using Syrovio.Bt.Core.Contracts;

namespace Syrovio.Bt.Core.Services
{
    public class SystemUtils
    {
        ISystemUtils _sysUtils;

        public SystemUtils(ISystemUtils sysUtils)
        {
            _sysUtils = sysUtils;
        }

        public void MobileDevice_SleepMode_Active(bool activate = true)
        {
            _sysUtils.PreventControllerSleep(!activate);
        }
    }
}
