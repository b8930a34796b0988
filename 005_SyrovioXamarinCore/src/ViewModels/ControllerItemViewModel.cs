/*
 * List entry for one controller. At construction it takes a snapshot of the display name,
 * preferring the user-given name over the controller name, along with the icon for the controller
 * type and the description, while the date is read live from the last-access time.
 */
namespace Syrovio.Xamarin.Core.ViewModels
{
    using System;
    using Common;
    using ControllerCommunication.Controller;
    using Converters;

    public class ControllerItemViewModel : ListItemViewModel
    {
        public ControllerItemViewModel(ControllerInfo controllerInfo, 
            Action<ListItemViewModel> selectItemAction, 
            Action<ListItemViewModel> clickItemAction, 
            bool isSelectingAllowed = true)
            : base(selectItemAction, clickItemAction)
        {
            this.ControllerInfo = controllerInfo;
            this.Name = string.IsNullOrEmpty(this.ControllerInfo.UserName) ? this.ControllerInfo.Name : this.ControllerInfo.UserName;
            // The value converter is called directly to get the icon path for the controller type;
            // it is given no culture or converter parameter.
            this.ItemIconSource = (string)new ControllerTypeToImageValueConverter().Convert(this.ControllerInfo.Type, null, null, null);
            this.Description = this.ControllerInfo.Description;
            this.IsSelectingAllowed = isSelectingAllowed;
        }


        public DateTime Date => this.ControllerInfo.LastAccess;


        public ControllerInfo ControllerInfo { get; private set; }

    }
}
