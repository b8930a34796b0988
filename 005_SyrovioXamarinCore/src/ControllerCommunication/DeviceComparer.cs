/*
 * Treats two BLE devices as equal when their Ids match and hashes by Id, so sets using it keep one
 * entry per peripheral.
 */
using System.Collections.Generic;
using Plugin.BLE.Abstractions.Contracts;

namespace Syrovio.Xamarin.Core.ControllerCommunication
{
    public class DeviceComparer : IEqualityComparer<IDevice>
    {
        public bool Equals(IDevice x, IDevice y)
        {
            return x.Id.Equals(y.Id);
        }

        public int GetHashCode(IDevice obj)
        {
            return obj.Id.GetHashCode();
        }
    }
}
