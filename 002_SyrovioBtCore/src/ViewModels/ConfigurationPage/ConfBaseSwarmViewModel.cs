/*
 * Builds the picker item lists for the swarm settings once, at construction. Area and room numbers
 * run from 1 to 50, zone numbers from 1 to 20, and there are three command lists. Each command
 * list is its own collection holding the same four SwarmCommands in the order Disable, Tx, Rx,
 * TxRx, with display text from EnumToStringConverters. The list properties have public setters, so
 * callers can replace them after construction.
 */
namespace Syrovio.Bt.Core.ViewModels.ConfigurationPage
{
    using Models.Enums;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using ViewModels.Common;
    using Utils;

    public class ConfBaseSwarmViewModel
    {
        public IList<PickerItemViewModel> SwarmAreaList { get; set; }
        public IList<PickerItemViewModel> SwarmRoomList { get; set; }
        public IList<PickerItemViewModel> SwarmZoneList { get; set; }
        public IList<PickerItemViewModel> SwarmMdCmdList { get; set; }
        public IList<PickerItemViewModel> SwarmCentralOnCmdList { get; set; }
        public IList<PickerItemViewModel> SwarmCentralOffCmdList { get; set; }

        public ConfBaseSwarmViewModel()
        {
            CreateVmList();
        }
        private void CreateVmList()
        {
            SwarmAreaList = new ObservableCollection<PickerItemViewModel>();
            // Each number is both the item value and its displayed text, so item 7 carries 7 and
            // shows "7".
            for (byte index = 1; index <= 50; index++)
            {
                SwarmAreaList.Add(new PickerItemViewModel(index, index.ToString()));
            }

            SwarmRoomList = new ObservableCollection<PickerItemViewModel>();
            for (byte index = 1; index <= 50; index++)
            {
                SwarmRoomList.Add(new PickerItemViewModel(index, index.ToString()));
            }

            SwarmZoneList = new ObservableCollection<PickerItemViewModel>();
            for (byte index = 1; index <= 20; index++)
            {
                SwarmZoneList.Add(new PickerItemViewModel(index, index.ToString()));
            }

            // A separate collection is created for each list, so changing one picker's items does
            // not affect the others.
            SwarmMdCmdList = new ObservableCollection<PickerItemViewModel>()
            {
                CreatePickerItemVm(SwarmCommands.Disable),
                CreatePickerItemVm(SwarmCommands.Tx),
                CreatePickerItemVm(SwarmCommands.Rx),
                CreatePickerItemVm(SwarmCommands.TxRx)
            };
            SwarmCentralOnCmdList = new ObservableCollection<PickerItemViewModel>()
            {
                CreatePickerItemVm(SwarmCommands.Disable),
                CreatePickerItemVm(SwarmCommands.Tx),
                CreatePickerItemVm(SwarmCommands.Rx),
                CreatePickerItemVm(SwarmCommands.TxRx)
            };
            SwarmCentralOffCmdList = new ObservableCollection<PickerItemViewModel>()
            {
                CreatePickerItemVm(SwarmCommands.Disable),
                CreatePickerItemVm(SwarmCommands.Tx),
                CreatePickerItemVm(SwarmCommands.Rx),
                CreatePickerItemVm(SwarmCommands.TxRx)
            };
        }
        /// <summary>
        /// Only SwarmCommands values are accepted; any other enum type throws an ArgumentException
        /// naming the item parameter. The enum value itself becomes the item's value.
        /// </summary>
        private PickerItemViewModel CreatePickerItemVm(Enum item)
        {
            String text;
            if (item.GetType() == typeof(SwarmCommands))
            {
                text = EnumToStringConverters.SwarmCommandToString((SwarmCommands)item);
            }
            else
                throw new ArgumentException("Invalid argument type", "item");

            return new PickerItemViewModel(item, text);
        }
    }
}
