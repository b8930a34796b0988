/*
 * Wraps one ControllerInfo as a list row. The shown name prefers the controller's UserName over
 * its Name, the icon comes from the controller type through ControllerTypeToImageValueConverter,
 * and Date exposes the time of last access.
 */
using System;
using Syrovio.Bt.Core.Converters;
using Syrovio.Bt.Core.ControllerCommunication.Controller;
using Syrovio.Bt.Core.ViewModels.Common;

namespace Syrovio.Bt.Core.ViewModels
{
    public class ControllerItemViewModel : ListItemViewModel
    {
        public ControllerItemViewModel(ControllerInfo controllerInfo, Action<ListItemViewModel> selectItemAction, Action<ListItemViewModel> clickItemAction, bool isSelectingAllowed = true)
            : base(selectItemAction, clickItemAction)
        {
            ControllerInfo = controllerInfo;

            Name = string.IsNullOrEmpty(ControllerInfo.UserName) ? ControllerInfo.Name : ControllerInfo.UserName;

            var iconControllerTypeConverter = new ControllerTypeToImageValueConverter();
            // The converter is called directly with no parameter or culture, and its result is
            // cast to string; a non-string result makes the cast throw.
            ItemIconSource = (string) iconControllerTypeConverter.Convert(ControllerInfo.Type, null, null, null);

            Description = ControllerInfo.Description;
            IsSelectingAllowed = isSelectingAllowed;
        }

        public DateTime Date => ControllerInfo.LastAccess;

        public ControllerInfo ControllerInfo { get; private set; }
    }
}
