/*
 * Imports profiles, controller definitions and database backups from a user-supplied stream, and
 * refuses all three unless the app is the admin app. A profile is read as text, turned into a
 * Configuration, placed in BaseViewModel.MemoryCache and shown in SaveConfigurationViewModel as a
 * modal. A controller is read as text, checked against known controllers by serial number, and
 * saved. A database backup is read as bytes, checked against a 20-byte SHA-1 prefix, decrypted
 * with a prompted password if that check fails, and handed to the matching backup import service.
 * Failures inside the public methods' try blocks end in an alert and a tracked warning.
 */
#region Using

using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Platform;
using Newtonsoft.Json;
using Syrovio.Xamarin.Core.Common.Contracts;
using Syrovio.Xamarin.Core.Common.Utils;
using Syrovio.Xamarin.Core.Contracts;
using Syrovio.Xamarin.Core.Contracts.Persistence;
using Syrovio.Xamarin.Core.ControllerCommunication.Controller;
using Syrovio.Xamarin.Core.ControllerCommunication.Controller.Configuration;
using Syrovio.Xamarin.Core.Resources;
using Syrovio.Xamarin.Core.ViewModels.Common;
using Syrovio.Xamarin.Core.ViewModels.ConfigurationWizard;
using Syrovio.Xamarin.Core.ViewPresenter;

#endregion

namespace Syrovio.Xamarin.Core.Services
{
    public class ImportService : IImportService
    {
        public ImportService(IUserDialogs userDialogs, 
                             ILuxeyeFileStoreAsync fileStore,
                             ICryptographyService cryptographyService,
                             IKnownControllersDataStore knownControllersDataStore)
        {
            _fileStore = fileStore;
            _userDialogs = userDialogs;
            _cryptographyService = cryptographyService;
            _knownControllersDataStore = knownControllersDataStore;
        }

        /// <summary>
        /// This is async void, so callers cannot await it or see its errors; a read or
        /// deserialization failure ends in the catch below as a generic alert.
        /// </summary>
        public async void ImportProfile(Stream fileStream)
        {
            try
            {
                if (!CanImport())
                {
                    return;
                }

                var result = await _fileStore.TryReadStreamAsStringAsync(fileStream);

                if (!result.OperationSucceeded)
                {
                    throw new IOException("Failed to read file");
                }

                var configuration = DeserializeObject<Configuration>(result.Result);

                var parameter = new SaveConfigurationViewModel.Parameter(isImport: true)
                    {
                        Configuration = configuration
                    };

                // The parameter is stored under the view model's name before Show is called, so it
                // is already in the cache when navigation starts.
                BaseViewModel.MemoryCache[nameof(SaveConfigurationViewModel)] = parameter;

                // The second bundle carries RequestType=Modal as presentation data; the first,
                // empty bundle passes no navigation parameters.
                var viewModelRequest = new MvxViewModelRequest(typeof(SaveConfigurationViewModel),
                                                               new MvxBundle(),
                                                               new MvxBundle(new System.Collections.Generic.Dictionary<string, string>
                                                                    {
                                                                        {
                                                                            "RequestType", RequestType.Modal.ToString()
                                                                        }
                                                                    }),
                                                               MvxRequestedBy.Unknown);
                                                           
                ((MvxViewPresenter)Mvx.Resolve<MasterDetailViewPresenter>()).Show(viewModelRequest);
            }
            catch (Exception ex)
            {
                _userDialogs.Alert("Failed to import profile.");
                Track.TrackWarning(ex, nameof(ImportService), "ImportProfile");
            }
        }

        /// <summary>
        /// The flow is read, deserialize, look up by serial number, optionally confirm an
        /// overwrite, then save. Like ImportProfile, it cannot be awaited by callers.
        /// </summary>
        public async void ImportController(Stream fileStream)
        {
            try
            {
                if (!CanImport())
                {
                    return;
                }

                var result = await _fileStore.TryReadStreamAsStringAsync(fileStream);

                if (!result.OperationSucceeded)
                {
                    throw new IOException("Failed to read file");
                }

                var controller = DeserializeObject<ControllerInfo>(result.Result);

                var knownController = await _knownControllersDataStore.LoadControllerBySerialNumberAsync(controller.SerialNumber);

                if (knownController != null)
                {
                    if (!await _userDialogs.ConfirmAsync(AppResources.ControllerAllreadyExistOnSaveMessage,
                                                   controller.Name,
                                                   AppResources.OverwriteController,
                                                   AppResources.Cancel))
                    {
                        // Cancelling the overwrite returns quietly with nothing saved and no
                        // alert.
                        return;
                    }

                    // The imported record takes the stored controller's Id, so the saved record
                    // keeps the stored identifier instead of the one in the file.
                    if (controller.Id != knownController.Id)
                    {
                        controller.Id = knownController.Id;
                    }
                }

                await _knownControllersDataStore.SaveOrUpdateAsync(controller);
            }
            catch (Exception ex)
            {
                _userDialogs.Alert("Failed to import controller.");
                Track.TrackWarning(ex, nameof(ImportService), "ImportController");
            }
        }

        /// <summary>
        /// Tries DataContractSerializerHelper first and, on any exception, traces the full input
        /// text and the base exception, then retries with Newtonsoft JSON. If JSON also fails, that
        /// exception reaches the caller's catch.
        /// </summary>
        private static T DeserializeObject<T>(string serializedObject)
        {
            try
            {
                return DataContractSerializerHelper.DeserializeFromString<T>(serializedObject);
            }
            catch (Exception ex)
            {
                Mvx.Trace($">>> Could not deserialize the following object using DataContractSerializer:\n\"{serializedObject}\"");
                Mvx.Trace($">>> There was thrown the following exception: {ex.GetBaseException()}");
                Mvx.Trace(">>> Falling back to Newtonsoft JSON Serializer...");
                var deserializedObject = JsonConvert.DeserializeObject<T>(serializedObject);
                return deserializedObject;
            }
        }

        /// <summary>
        /// A new import service is built through the IoC container on each call. The null checks in
        /// ImportDataBase run outside its try, so a null stream raises from this async void method
        /// instead of showing an alert.
        /// </summary>
        public async void ImportSyrovioBtDataBase(Stream fileStream)
        {
            var dbImportService = Mvx.IocConstruct<SyrovioBtDbImportService>();
            await ImportDataBase(fileStream, dbImportService);
        }

        public async void ImportLuxEyeDataBase(Stream fileStream)
        {
            var dbImportService = Mvx.IocConstruct<LuxEyeDbImportService>();
            await ImportDataBase(fileStream, dbImportService);
        }

        /// <summary>
        /// Checks run in a fixed order: arguments, admin app, user confirmation, reading and
        /// decrypting, import, then the success alert. Any exception after the argument checks
        /// shows DataBaseImportFailed.
        /// </summary>
        private async Task ImportDataBase(Stream fileStream, DbBackupImportServiceBase dbBackupImportService)
        {
            if (fileStream == null)
            {
                throw new ArgumentNullException(nameof(fileStream));
            }

            if (dbBackupImportService == null)
            {
                throw new ArgumentNullException(nameof(dbBackupImportService));
            }

            try
            {
                if (!CanImport())
                {
                    return;
                }

                if (!await _userDialogs.ConfirmAsync(AppResources.ImportDatabaseMessage,
                                                     AppResources.ImportDatabase,
                                                     AppResources.Ok,
                                                     AppResources.Cancel))
                {
                    return;
                }

                var fileContent = await GetDecryptedStreamContentAsync(fileStream);

                // A null result means the password prompt was cancelled, retrying was declined, or
                // the decrypted backup was reported corrupt. In each case the method returns
                // without the success alert.
                if (fileContent == null)
                {
                    return;
                }

                await dbBackupImportService.ImportDataFromDbBackupAsync(fileContent);

                _userDialogs.Alert(AppResources.DataBaseImportSuccessful);
            }
            catch (Exception ex)
            {
                _userDialogs.Alert(AppResources.DataBaseImportFailed);
                Track.TrackWarning(ex, GetType().Name, nameof(ImportDataBase));
            }
        }

        /// <summary>
        /// The expected layout is a 20-byte SHA-1 digest followed by the data it covers. When the
        /// raw bytes already match, no password is asked for. If they do not, the whole array is
        /// decrypted and must show the same layout.
        /// </summary>
        private async Task<byte[]> GetDecryptedStreamContentAsync(Stream stream)
        {
            var fileContent = await _fileStore.TryReadStreamAsBinaryAsync(stream);

            if (!fileContent.OperationSucceeded)
            {
                throw new IOException("Failed to read file");
            }

            var content = fileContent.Result;

            if (!CheckSha1(content))
            {
                content = await TryDecryptAsync(content);
                if (content == null)
                {
                    return null;
                }
            }

            // The prefix is removed in both cases. For example, 1,020 verified bytes yield 1,000
            // bytes of payload.
            content = content.Skip(20).ToArray();
            return content;
        }

        /// <summary>
        /// Loops until the user cancels, a decryption passes the SHA-1 check, or the user declines
        /// to retry after a failure.
        /// </summary>
        private async Task<byte[]> TryDecryptAsync(byte[] content)
        {
            while (true)
            {
                var password = await _userDialogs.PromptAsync(AppResources.DatabasePassword, string.Empty,
                                                              AppResources.Ok, AppResources.Cancel,
                                                              AppResources.Password, InputType.Password);
                if (!password.Ok)
                {
                    return null;
                }

                try
                {
                    var decryptedContent = _cryptographyService.Decrypt(content, password.Text);

                    // A successful decryption whose digest does not match is treated as a corrupt
                    // backup, not as a wrong password, so the user is not asked again.
                    if (CheckSha1(decryptedContent))
                    {
                        return decryptedContent;
                    }

                    _userDialogs.Alert(AppResources.DatabaseBackupCorrupt);
                    return null;
                }
                catch
                {
                    if (!await _userDialogs.ConfirmAsync(AppResources.WrongPasword))
                    {
                        break;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Compares the first 20 bytes with the SHA-1 of everything after them. Input shorter than
        /// 20 bytes gives fewer than 20 signature bytes, which can never equal a 20-byte digest, so
        /// the check fails.
        /// </summary>
        private bool CheckSha1(byte[] content)
        {
            var signature = content.Take(20);
            var data = content.Skip(20).ToArray();
            return _cryptographyService.ComputeSha1(data).SequenceEqual(signature);
        }

        /// <summary>
        /// Shows its own alert when import is not allowed, so callers just return when it gives
        /// false.
        /// </summary>
        private bool CanImport()
        {
            if (Syrovio.IsAdminApp)
            {
                return true;
            }

            _userDialogs.Alert(AppResources.ImportOnlyInConfigApp, null, AppResources.Ok);
            return false;
        }

        #region fields

        private readonly IUserDialogs _userDialogs;
        private readonly ILuxeyeFileStoreAsync _fileStore;
        private readonly ICryptographyService _cryptographyService;
        private readonly IKnownControllersDataStore _knownControllersDataStore;

        #endregion
    }
}
