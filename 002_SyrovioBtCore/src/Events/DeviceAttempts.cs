/*
 * Pairs a Plugin.BLE device with an attempt count; as a struct, each copy keeps its own count.
 */
using Plugin.BLE.Abstractions.Contracts;

namespace Syrovio.Bt.Core.Events
{
    public struct DeviceAttempts
    {
        public IDevice Device;
        public int AttemptsNumber;
    }
}
