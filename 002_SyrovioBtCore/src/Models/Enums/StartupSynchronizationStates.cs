/*
 * Startup synchronization states, implicitly numbered 0 to 6; End is pinned explicitly at 7,
 * directly after Error.
 */
namespace Syrovio.Bt.Core.Models.Enums
{
    public enum StartupSynchronizationStates
    {
        NotSynchronized = 0,
        InSynchronization,
        Synchronized,
        Synchronized1St,
        Synchronized2Nd,
        SynchronizedUI,
        Error,
        End = 7,
    }
}
