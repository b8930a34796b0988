/*
 * Resolves services of a requested reference type through the MvvmCross IoC provider.
 */
using MvvmCross;

namespace Syrovio.Bt.Core.Utils
{
    public class ServiceUtils
    {
        public static TService GetService<TService>() where TService : class
        {
            return Mvx.IoCProvider.Resolve<TService>();
        }
    }
}
