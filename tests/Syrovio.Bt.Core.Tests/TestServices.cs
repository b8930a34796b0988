using MvvmCross;
using Prism.Events;

namespace Syrovio.Bt.Core.Tests
{
    /// <summary>The services the core's model classes resolve, registered as the app's start does.</summary>
    internal static class TestServices
    {
        private static readonly object Lock = new object();

        public static void Register()
        {
            lock (Lock)
            {
                if (!Mvx.IoCProvider.CanResolve<IEventAggregator>())
                {
                    Mvx.IoCProvider.RegisterSingleton<IEventAggregator>(new EventAggregator());
                }
            }
        }
    }
}
