/*
 * Collects a backup file name and an optional password, then passes them to the share service to
 * export the database. A loading indicator is shown during the export, and failures are tracked
 * and shown in an error dialog.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Syrovio.Xamarin.Core.Common.Contracts;
using Syrovio.Xamarin.Core.Contracts;
using Syrovio.Xamarin.Core.Extensions;
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.Utils;
using Syrovio.Xamarin.Core.ViewModels.Common;
using Xamarin.Forms;

namespace Syrovio.Xamarin.Core.ViewModels
{
    public class BackUpViewModel : ConnectionBaseViewModel
    {
        private readonly Acr.UserDialogs.IUserDialogs _userDialogs;
        private readonly IShareService _shareService;
        private ICommand _startBackUpCommand;
        private string _fileName;
        private bool _isEncryptActive;
        private string _password;
        private bool _isPasswordShown;

        public string FileName
        {
            get { return _fileName; }
            set
            {
                // An unchanged value is ignored. Otherwise the normalizer receives both the
                // previous and the new name.
                if (value == _fileName)
                {
                    return;
                }
                _fileName = Utils.Utils.NormalizeFileNameString(_fileName, value);
                RaisePropertyChanged(nameof(FileName));
                RaisePropertyChanged(nameof(IsFileNameValid));
            }
        }

        public string Password
        {
            get { return _password; }
            set
            {
                // Passwords longer than 16 characters are rejected, so the value keeps its
                // previous content.
                if (value == _password || value.Length > 16)
                {
                    return;
                }
                _password = value;
                RaisePropertyChanged(nameof(Password));
                RaisePropertyChanged(nameof(IsPasswordValid));
            }
        }

        public bool IsFileNameValid => FileName.Length > 0;
        public bool IsPasswordValid => Password.Length > 0;
        public bool IsPasswordShown
        {
            get { return _isPasswordShown; }
            set
            {
                _isPasswordShown = value;
                RaisePropertyChanged();
            }
        }

        public bool IsEncryptActive
        {
            get { return _isEncryptActive; }
            set
            {
                _isEncryptActive = value;
                RaisePropertyChanged();
            }
        }

        public BackUpViewModel(Acr.UserDialogs.IUserDialogs userDialogs, IShareService shareService)
        {
            // Set before the first FileName assignment so the setter compares against and
            // normalizes from a non-null string.
            _fileName = string.Empty;
            _userDialogs = userDialogs;
            _shareService = shareService;
            Title = AppResources.DataBaseBackup;
            FileName = $"Backup_{DateTime.Now:yyyy-MM-dd}";
            // The field starts as null, so this assignment passes the equality check and gives
            // IsPasswordValid a non-null string to read.
            Password = string.Empty;
        }

        public virtual ICommand StartBackUpCommand => _startBackUpCommand ?? (_startBackUpCommand = new Command(BackUpAsync));

        private async void BackUpAsync()
        {
            try
            {
                // Invalid input ends the command silently without showing a message.
                if (!IsFileNameValid)
                    return;

                if (IsEncryptActive && !IsPasswordValid)
                    return;

                _userDialogs.ShowLoading(AppResources.PleaseWait);
                // A password is passed only when encryption is on; otherwise an empty string is
                // sent.
                await _shareService.ShareDbAsync(FileName, IsEncryptActive ? Password : string.Empty);
                _userDialogs.HideLoading();
            }
            catch (Exception exc)
            {
                Track.TrackWarning(exc, this.GetType().Name, nameof(BackUpAsync));
                // The loading indicator is hidden on both the success and failure paths before the
                // error dialog appears.
                _userDialogs.HideLoading();
                await _userDialogs.ShowErrorDialogAsync(exc.Message, 2000);
            }
        }
    }
}
