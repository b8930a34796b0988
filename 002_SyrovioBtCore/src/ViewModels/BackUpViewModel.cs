/*
 * Exports the app database through the share service under a file name the user picks, optionally
 * encrypted with a password. The properties check values as they are set: the name passes through
 * a normalizing helper, and passwords longer than 16 characters are rejected. The backup command
 * checks the name, and the password only when encryption is on, then shares the database behind a
 * loading indicator and shows any error message.
 */
using System;
using System.Windows.Input;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Extensions;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.ViewModels.Common;
using Xamarin.Forms;

namespace Syrovio.Bt.Core.ViewModels
{
    public class BackUpViewModel : ConnectionBaseViewModel
    {
        private readonly IShareService _shareService;
        private ICommand? _startBackUpCommand;
        private string? _fileName;

        public string? FileName
        {
            get => _fileName;

            set
            {
                if (value == _fileName)
                    return;

                // The normalizer gets both the old and the new name; change notifications for the
                // name and its validity follow.
                _fileName = Utils.Utils.NormalizeFileNameString(_fileName, value);
                RaisePropertyChanged(nameof(FileName));
                RaisePropertyChanged(nameof(IsFileNameValid));
            }

        }

        private bool _isEncryptActive;
        private string? _password;
        private bool _isPasswordShown;

        public string? Password
        {
            get => _password;

            set
            {
                // An over-long value is dropped and the previous password is kept; a 17-character
                // entry leaves Password unchanged.
                if (value == _password || value.Length > 16)
                    return;

                _password = value;
                RaisePropertyChanged(nameof(Password));
                RaisePropertyChanged(nameof(IsPasswordValid));
            }

        }

        #region Validation

        public bool IsFileNameValid => FileName!.Length > 0;

        public bool IsPasswordValid => Password!.Length > 0;

        #endregion

        public bool IsPasswordShown
        {
            get => _isPasswordShown;
            set
            {
                _isPasswordShown = value;
                RaisePropertyChanged(nameof(IsPasswordShown));
            }
        }
        public bool IsEncryptActive
        {
            get => _isEncryptActive;

            set
            {
                _isEncryptActive = value;
                RaisePropertyChanged(nameof(IsEncryptActive));
            }
        }

        public BackUpViewModel(IShareService shareService)
        {
            // The setter passes the previous name to the normalizer, so the field starts empty
            // rather than null.
            _fileName = string.Empty;
            _shareService = shareService;
            Title = AppResources.DataBaseBackup;
            // The default name is "Backup_" followed by today's date in year-month-day form.
            FileName = $"Backup_{DateTime.Now:yyyy-MM-dd}";
            // Starting from an empty password means the validity check fails until the user types
            // one.
            Password = string.Empty;
        }

        public virtual ICommand StartBackUpCommand =>
            _startBackUpCommand ??= new Command(BackUpAsync);



        private async void BackUpAsync()
        {
            try
            {
                if (!IsFileNameValid) return;

                if (IsEncryptActive)
                {
                    // A password is required only when encryption is on; otherwise an empty
                    // password is passed to the share call.
                    if (!IsPasswordValid) return;
                }


                UserDialogs.ShowLoading(AppResources.PleaseWait);
                await _shareService.ShareDbAsync(FileName!, IsEncryptActive ? Password! : string.Empty);

                UserDialogs.HideLoading();

            }
            catch (Exception e)
            {
                // On failure the loading indicator is hidden and the exception text is shown to
                // the user.
                Track.TrackWarning(e, GetType().Name, nameof(BackUpAsync));
                UserDialogs.HideLoading();
                await UserDialogs.ShowErrorDialogAsync(e.Message);
            }
        }
    }
}
