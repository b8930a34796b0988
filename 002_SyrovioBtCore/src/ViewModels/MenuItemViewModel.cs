/*
 * Holds one side-menu entry's title, icon and action, and exposes the action as a bindable
 * command.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.ViewModels
{
    public class MenuItemViewModel
    {
        public string Title { get; set; }

        public string IconSource { get; set; }

        public Action Action { get; set; }

        /// <summary>
        /// Each read creates a new Command that wraps the current Action.
        /// </summary>
        public ICommand ActionCommand => new Command(Action);
    }
}
