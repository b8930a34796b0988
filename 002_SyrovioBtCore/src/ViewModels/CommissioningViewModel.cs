/*
 * Wraps a stored commissioning as a selectable list entry. The constructor derives the icon from
 * the controller type, the name from the id and controller name, and the date from the last
 * modification.
 */
using Syrovio.Bt.Core.ControllerCommunication;
using Syrovio.Bt.Core.Converters;
using Syrovio.Bt.Core.Models.App;
using Syrovio.Bt.Core.ViewModels.Common;
using System;

namespace Syrovio.Bt.Core.ViewModels
{
    public class CommissioningViewModel : ListItemViewModel
    {
        public CommissioningViewModel(Models.App.Commissioning commissioning, Action<ListItemViewModel> selectItemAction, Action<ListItemViewModel> clickItemAction)
            : base(selectItemAction, clickItemAction)
        {
            ItemIconSource = (string)(new ControllerTypeToCommissioningImageValueConverter().Convert(commissioning.Type, null, null, null));
            Commissioning = commissioning;
            // For id 12 on a controller named Hall A, the name reads "12 - Hall A".
            Name = commissioning.Id + " - " + commissioning.ControllerInfo.Name;
            Date = commissioning.LastModified;
        }

        public Models.App.Commissioning Commissioning { get; }

        public DateTime Date { get; private set; }

        public ControllerTypes Type => Commissioning.Type;
    }
}
