/*
 * List row wrapping a PasswordEntry. It shows the entry's label as Name with an arrow, and exposes
 * delete and update commands that call back into the owning list.
 */
using System;
using System.Windows.Input;
using MvvmCross.Commands;
using Syrovio.TFTBackend.PasswordService.Contracts;


namespace Syrovio.T4TField.ViewModels
{
    public class PasswordEntryViewModel : ListItemViewModel
    {
        public ICommand DeletePasswordCommand { get; set; }
        public ICommand UpdatePasswordCommand { get; set; }

        public PasswordEntryViewModel(PasswordEntry passwordEntry, Action<ListItemViewModel> selectItemAction, Action<ListItemViewModel> clickItemAction, Action<PasswordEntry> OnDeletePasswordCommand, Action<PasswordEntry> OnUpdatePasswordCommand) : base(selectItemAction, clickItemAction)
        {
            // MvxCommand<PasswordEntry> passes the command parameter supplied by the binding to
            // the callback, not the PasswordEntry property of this row.
            DeletePasswordCommand = new MvxCommand<PasswordEntry>(OnDeletePasswordCommand);
            PasswordEntry = passwordEntry;
            UpdatePasswordCommand = new MvxCommand<PasswordEntry>(OnUpdatePasswordCommand);
            Name = passwordEntry.Label;
            HasArrow = true;

        }

        public PasswordEntry PasswordEntry { get; set; }
    }
}
