/*
 * Represents one entry in the notifications list. It carries the entry's type and an optional
 * error index, plus two commands that pass this item back to callbacks supplied by the owning view
 * model.
 */
using System;
using System.Windows.Input;
using Syrovio.Bt.Core.ControllerCommunication.BleParameters.Errors;
using Syrovio.Bt.Core.Models.Enums;
using Syrovio.Bt.Core.ViewModels.Common;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.ViewModels.HomeTabs
{
    public class NotificationViewModel : ListItemViewModel
    {
        private readonly Action<NotificationViewModel> _removeAction;
        private readonly Action<NotificationViewModel> _resolveAction;
        private ICommand _onDeleteCommand;
        private ICommand _onResolveCommand;

        public NotificationViewModel(Action<NotificationViewModel> removeAction,Action<NotificationViewModel> resolveAction)
            : base(null, null)
        {
            _removeAction = removeAction;
            _resolveAction = resolveAction;
        }

        public NotificationType Type { get; set; }

        public ErrorIndex ErrorIndex { get; set; }

        /// <summary>
        /// Created lazily on first read and then cached. A null resolve callback yields a command
        /// that does nothing when executed, so bindings never receive a null command.
        /// </summary>
        public ICommand OnResolveCommand => _onResolveCommand ?? (_onResolveCommand = _resolveAction != null
            ? new Command(() => _resolveAction.Invoke(this))
            : new Command(() => { return;}));

        /// <summary>
        /// Uses the same lazy caching as OnResolveCommand, but runs the remove callback.
        /// </summary>
        public ICommand OnDeleteCommand => _onDeleteCommand ?? (_onDeleteCommand = _removeAction != null
            ? new Command(() => _removeAction.Invoke(this))
            : new Command(() => { return;}));
    }
}
