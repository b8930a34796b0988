/*
 * Pure functions that compute the next application state from the previous one and an action, in
 * the style of a Redux store. Only the BLE device list is handled. The add, remove and
 * toggle-active actions each return a new immutable array, and any other action returns the
 * previous list unchanged.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using Syrovio.Xamarin.Core.Models;

namespace Syrovio.Xamarin.Core
{
    public static class Reducers
    {
        public static ApplicationState ApplicationReducer(ApplicationState previousState, object action) => new ApplicationState
        {
            BleControllers = BleControllersReducer(previousState.BleControllers, action),
        };

        private static ImmutableArray<BleDevice> BleControllersReducer(ImmutableArray<BleDevice> previousState, object action)
        {
            switch (action)
            {
                case AddBleDeviceAction a:
                    return AddBleDeviceReducer(previousState, a);
                case RemoveBleDeviceAction a:
                    return RemoveBleDeviceReducer(previousState, a);
                case MakeActiveBleDeviceAction a:
                    return MakeActiveBleDeviceReducer(previousState, a);
                default:
                    return previousState;
            }
        }

        /// <summary>
        /// New devices go to the front with a fresh Guid and start inactive, so the list runs
        /// newest first.
        /// </summary>
        private static ImmutableArray<BleDevice> AddBleDeviceReducer(ImmutableArray<BleDevice> previousState, AddBleDeviceAction action) => previousState.Insert(0, new BleDevice
        {
            Id = Guid.NewGuid(),
            IsActive = false,
            Text = action.Text,
        });

        private static ImmutableArray<BleDevice> RemoveBleDeviceReducer(ImmutableArray<BleDevice> previousState, RemoveBleDeviceAction action)
        {
            // First throws InvalidOperationException when no device has the given id.
            var bleDevice = previousState.First(b => b.Id == action.BleDeviceId);
            return previousState.Remove(bleDevice);
        }

        /// <summary>
        /// Toggles rather than sets: calling it twice with the same id returns the device to
        /// inactive, and the other devices' flags are left untouched.
        /// </summary>
        private static ImmutableArray<BleDevice> MakeActiveBleDeviceReducer(ImmutableArray<BleDevice> previousState, MakeActiveBleDeviceAction action)
        {
            var bleDevice = previousState.First(b => b.Id == action.BleDeviceId);
            var newBleDevice = new BleDevice
            {
                Id = bleDevice.Id,
                Text = bleDevice.Text,
                IsActive = !bleDevice.IsActive
            };

            return previousState.Replace(bleDevice, newBleDevice);
        }
    }
}
