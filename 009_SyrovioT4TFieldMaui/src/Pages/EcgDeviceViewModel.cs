/*
 * Wraps an EcgDeviceInfo as a selectable list row that shows its Description and FileName with an
 * arrow, and keeps the info object for callers.
 */
using System;
using System.Windows.Input;
using Microsoft.Maui.Controls;
using Syrovio.TFTBackend.PersistenceService;

namespace Syrovio.T4TField.Maui.Pages
{
    public class EcgDeviceViewModel : ListItemViewModel
    {
        public ICommand DeletePasswordCommand { get; set; }

        public EcgDeviceViewModel(EcgDeviceInfo ecgDeviceInfo,
            Action<ListItemViewModel> selectItemAction,
            Action<ListItemViewModel> clickItemAction, Action<EcgDeviceInfo> OnDeletePasswordCommand) : base(selectItemAction, clickItemAction)
        {
            // The command's own parameter reaches the delegate, not the wrapped ecgDeviceInfo.
            DeletePasswordCommand = new Command<EcgDeviceInfo>(OnDeletePasswordCommand);

            this.ecgDeviceInfo = ecgDeviceInfo;
            Description = ecgDeviceInfo.Description;
            Name = ecgDeviceInfo.FileName;
            HasArrow = true;
        }

        public EcgDeviceInfo ecgDeviceInfo { get; set; }
    }
}
