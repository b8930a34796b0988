/*
 * Pure reducer functions that build a new `ApplicationState` from the previous one and an action.
 * `ApplicationReducer` sets only `BleControllers`, which it gets from `BleControllersReducer`.
 * That method picks the add, remove or make-active handler by the action's runtime type and
 * returns the array unchanged for any other object. Each handler returns a new immutable array and
 * leaves the previous one unchanged.
 */
namespace Syrovio.Bt.Core
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Immutable;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using Models;

    public static class Reducers
    {
        public static ApplicationState ApplicationReducer(ApplicationState previousState, object action)
        {
            return new ApplicationState()
            {
                BleControllers = BleControllersReducer(previousState.BleControllers, action),
            };
        }

        static ImmutableArray<BleDevice> BleControllersReducer(ImmutableArray<BleDevice> previousState, object action)
        {
            switch (action)
            {
                case AddBleDeviceAction addBleDeviceAction:
                    return AddBleDeviceReducer(previousState, addBleDeviceAction);

                case RemoveBleDeviceAction removeBleDeviceAction:
                    return RemoveBleDeviceReducer(previousState, removeBleDeviceAction);

                case MakeActiveBleDeviceAction makeActiveBleDeviceAction:
                    return MakeActiveBleDeviceReducer(previousState, makeActiveBleDeviceAction);

                default:
                    return previousState;
            }
        }

        /// <summary>
        /// New devices go to the front with a fresh Guid and `IsActive` false; for example, adding
        /// "C" to [A, B] gives [C, A, B].
        /// </summary>
        static ImmutableArray<BleDevice> AddBleDeviceReducer(ImmutableArray<BleDevice> previousState, AddBleDeviceAction action)
        {
            return previousState.Insert(0, new BleDevice
            {
                Id = Guid.NewGuid(),
                IsActive = false,
                Text = action.Text,
            });
        }

        static ImmutableArray<BleDevice> RemoveBleDeviceReducer(ImmutableArray<BleDevice> previousState, RemoveBleDeviceAction action)
        {
            // `First` throws `InvalidOperationException` when no device has the given id, so
            // removing an unknown id fails instead of returning the old array.
            var bleDeviceToRemove = previousState.First(bleDevice => bleDevice.Id == action.BleDeviceId);

            return previousState.Remove(bleDeviceToRemove);
        }

        /// <summary>
        /// Swaps the matching device for a new instance with `IsActive` true, keeping its id and
        /// text. Other devices keep their `IsActive` values, so this does not clear an earlier
        /// active flag. An unknown id throws from `First`.
        /// </summary>
        static ImmutableArray<BleDevice> MakeActiveBleDeviceReducer(ImmutableArray<BleDevice> previousState, MakeActiveBleDeviceAction action)
        {
            var bleDeviceToChange = previousState.First(bleDevice => bleDevice.Id == action.BleDeviceId);

            return previousState.Replace(bleDeviceToChange, new BleDevice
            {
                Id = bleDeviceToChange.Id,
                Text = bleDeviceToChange.Text,
                IsActive = true,
            });
        }
    }
}
