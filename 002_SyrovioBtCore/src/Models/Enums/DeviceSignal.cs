/*
 * Four signal levels numbered 1 to 4; the value 0 has no named member.
 */
namespace Syrovio.Bt.Core.Models.Enums
{
    public enum DeviceSignal
    {
        Level1 = 1,
        Level2 = 2,
        Level3 = 3,
        Level4 = 4,
    }
}
