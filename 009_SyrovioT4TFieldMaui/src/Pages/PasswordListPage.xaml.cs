/*
 * List-item view model for one stored password entry: it shows the entry's Label as the item name
 * with an arrow, and turns caller-supplied delete and update callbacks into bindable commands.
 */
using Microsoft.Maui.Controls;
using Syrovio.TFTBackend.PasswordService.Contracts;
using System.Windows.Input;
using Microsoft.Maui.Graphics;
using Syrovio.T4TField.Maui.Pages.Features.SubFeatures;

namespace Syrovio.T4TField.Maui.Pages
{
    public class PasswordEntryViewModel : ListItemViewModel
    {
        public ICommand DeletePasswordCommand { get; set; }

        public ICommand UpdatePasswordCommand { get; set; }

        public PasswordEntryViewModel(
            PasswordEntry passwordEntry,
            Action<ListItemViewModel> selectItemAction,
            Action<ListItemViewModel> clickItemAction,
            Action<PasswordEntry> OnDeletePasswordCommand,
            Action<PasswordEntry> OnUpdatePasswordCommand)
            : base(selectItemAction, clickItemAction)
        {
            // Command<PasswordEntry> passes the binding's CommandParameter to the callback, not
            // this item's PasswordEntry property, so the list template must supply the entry as
            // the parameter.
            DeletePasswordCommand = new Command<PasswordEntry>
                    (OnDeletePasswordCommand);

            PasswordEntry = passwordEntry;
            UpdatePasswordCommand = new Command<PasswordEntry>(OnUpdatePasswordCommand);
            this.Name = passwordEntry.Label;
            HasArrow = true;
        }
        public PasswordEntry PasswordEntry { get; set; }
    }
}
