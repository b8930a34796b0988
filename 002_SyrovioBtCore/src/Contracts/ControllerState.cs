/*
 * Offline disables scene creation; Demo sends single-level scenes to the local store.
 */
namespace Syrovio.Bt.Core.Contracts
{
    public enum ControllerState
    {
        Offline,
        Demo,
        Online
    }
}
