/*
 * Two app variants; Control routes scene storage to the local store.
 */
namespace Syrovio.Bt.Core.Contracts
{
    public enum AppType
    {
        Config,
        Control
    }
}
