/*
 * Four signal levels starting at 1, so default(DeviceSignal), which is 0, matches no named member.
 */
namespace Syrovio.Xamarin.Core.Models
{
    public enum DeviceSignal
    {
        Level1 = 1,
        Level2,
        Level3,
        Level4
    }
}
