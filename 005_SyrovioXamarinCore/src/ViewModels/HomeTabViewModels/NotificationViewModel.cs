/*
 * Represents one row in the notifications list, carrying its notification type, the related
 * controller error and two commands. The commands call back into the owner with this row as the
 * argument, so the owner decides what deleting or resolving a row does.
 */
using System;
using System.Windows.Input;
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters.Errors;
using Syrovio.Xamarin.Core.Models;
using Syrovio.Xamarin.Core.ViewModels.Common;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.ViewModels.HomeTabViewModels
{
    public class NotificationViewModel : ListItemViewModel
    {
        /// <summary>
        /// Either callback may be null; the command getters then fall back to a no-op command.
        /// </summary>
        private readonly Action<NotificationViewModel> _removeAction;
        private readonly Action<NotificationViewModel> _resolveAction;
        private ICommand _onDeleteCommand;
        private ICommand _onResolveCommand;

        public NotificationViewModel(Action<NotificationViewModel> removeAction, Action<NotificationViewModel> resolveAction)
            : base(null, null)
        {
            this._removeAction = removeAction;
            this._resolveAction = resolveAction;
        }

        public NotificationType Type { get; set; }

        /// <summary>
        /// Only meaningful when Type is ControllerError; the owning list compares it to find the
        /// row for an error that is added or removed.
        /// </summary>
        public ErrorIndex ErrorIndex { get; set; }

        public ICommand OnResolveCommand
        {
            get
            {
                // The command is created on first access and cached, so every binding gets the
                // same instance.
                if (this._onResolveCommand == null)
                {
                    if (this._resolveAction != null)
                    {
                        this._onResolveCommand = new Command(() => this._resolveAction(this));
                    }
                    else
                    {
                        // Without a callback the row still exposes a command that does nothing, so
                        // bindings never receive null.
                        this._onResolveCommand = new Command(() => { });
                    }
                }

                return this._onResolveCommand;
            }
        }

        public ICommand OnDeleteCommand
        {
            get
            {
                if (this._onDeleteCommand == null)
                {
                    if (this._removeAction != null)
                    {
                        this._onDeleteCommand = new Command(() => this._removeAction(this));
                    }
                    else
                    {
                        this._onDeleteCommand = new Command(() => { });
                    }
                }

                return this._onDeleteCommand;
            }
        }
    }
}
