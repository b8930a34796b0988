/*
 * Imports profiles, single controllers and whole database backups from streams, but only in the
 * admin build. Every entry point first passes CanImport and reports failures through an alert plus
 * a tracked warning instead of throwing. Profiles and controllers are read as text and go through
 * DeserializeObject, which tries the DataContract format first and JSON second. A backup is read
 * as bytes, and GetDecryptedStreamContentAsync uses a checksum to decide whether it is plain or
 * encrypted, asking for a password through TryDecryptAsync when needed. The content, minus its
 * leading checksum, is then passed to a newly constructed DbBackupImportServiceBase subclass,
 * which replaces the local data.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Newtonsoft.Json;
using MvvmCross;
using MvvmCross.ViewModels;
using MvvmCross.Plugin.File;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Contracts.Persistence;
using Syrovio.Bt.Core.Helpers;
using Syrovio.Bt.Core.ControllerCommunication.Controller;
using Syrovio.Bt.Core.ControllerCommunication.Controller.Configuration;
using Syrovio.Bt.Core.Resources;
using Syrovio.Bt.Core.Utils;
using Syrovio.Bt.Core.ViewModels.Common;
using Syrovio.Bt.Core.ViewModels.ConfigurationWizard;
using Syrovio.Bt.Core.ViewPresenter;

namespace Syrovio.Bt.Core.Services
{
    public class ImportService : IImportService
    {
        private readonly IUserDialogs _userDialogs;
        private readonly ILuxEyeFileStoreAsync _fileStore;
        private readonly ICryptographyService _cryptographyService;
        private readonly IKnownControllersDataStore _knownControllersDataStore;

        public ImportService(IUserDialogs userDialogs, ILuxEyeFileStoreAsync fileStore, ICryptographyService cryptographyService, IKnownControllersDataStore knownControllersDataStore)
        {
            _fileStore = fileStore;
            _userDialogs = userDialogs;
            _cryptographyService = cryptographyService;
            _knownControllersDataStore = knownControllersDataStore;
        }

        /// <summary>
        /// Opens the imported configuration in a modal save screen rather than storing it directly;
        /// the caller gets no result, and every failure ends in the profile-import alert.
        /// </summary>
        public async void ImportProfile(Stream fileStream)
        {
            try
            {
                if (!CanImport())
                {
                    return;
                }

                var fileReadResult = await _fileStore.TryReadStreamAsStringAsync(fileStream);
                if (!fileReadResult.OperationSucceeded)
                {
                    throw new IOException("Failed to read file");
                }

                var configuration = DeserializeObject<Configuration>(fileReadResult.Result);
                var saveConfigurationViewModelParameter = new SaveConfigurationViewModel.Parameter(true)
                {
                    Configuration = configuration
                };

                // The view model's parameter is placed in this shared cache under the view model's
                // type name, so the entry must be written before the request is shown.
                BaseViewModel.MemoryCache[typeof(SaveConfigurationViewModel).Name] = saveConfigurationViewModelParameter;
                // The presentation bundle asks for the modal request type; the parameter bundle
                // stays empty because the data travels through the cache.
                var viewModelRequest = new MvxViewModelRequest(
                    typeof(SaveConfigurationViewModel),
                    new MvxBundle(),
                    new MvxBundle(new System.Collections.Generic.Dictionary<string, string>
                    {
                        { "RequestType", RequestType.Modal.ToString() }
                    }));

                await ServiceUtils.GetService<MasterDetailViewPresenter>().Show(viewModelRequest);
            }
            catch (Exception exception)
            {
                _userDialogs.Alert("Failed to import profile.");
                exception.TrackWarning(nameof(ImportService), nameof(ImportProfile));
            }
        }

        /// <summary>
        /// Matches the controller read from the file against known controllers by serial number; an
        /// existing match needs the user's confirmation, and declining ends the import with nothing
        /// saved and no alert.
        /// </summary>
        public async void ImportController(Stream fileStream)
        {
            try
            {
                if (!CanImport())
                {
                    return;
                }

                var fileReadResult = await _fileStore.TryReadStreamAsStringAsync(fileStream);
                if (!fileReadResult.OperationSucceeded)
                {
                    throw new IOException("Failed to read file");
                }

                var controller = DeserializeObject<ControllerInfo>(fileReadResult.Result);
                var knownController = await _knownControllersDataStore.LoadControllerBySerialNumberAsync(controller.SerialNumber);

                if (knownController != null)
                {
                    if (!await _userDialogs.ConfirmAsync(AppResources.ControllerAllreadyExistOnSaveMessage, controller.Name, AppResources.OverwriteController, AppResources.Cancel))
                    {
                        return;
                    }

                    // Taking the stored record's Id makes the save target the existing entry for
                    // this serial number rather than the Id carried in the file.
                    if (controller.Id != knownController.Id)
                    {
                        controller.Id = knownController.Id;
                    }
                }

                await _knownControllersDataStore.SaveOrUpdateAsync(controller);
            }
            catch (Exception exception)
            {
                _userDialogs.Alert("Failed to import controller.");
                exception.TrackWarning(nameof(ImportService), nameof(ImportController));
            }
        }

        /// <summary>
        /// If the DataContract attempt throws for any reason, the same text is retried as JSON; a
        /// JSON failure propagates to the caller's catch, so a file in neither format shows the
        /// import-failed alert.
        /// </summary>
        private static T DeserializeObject<T>(string serializedObject)
        {
            try
            {
                return DataContractSerializerHelper.DeserializeFromString<T>(serializedObject);
            }
            catch (Exception)
            {
                return JsonConvert.DeserializeObject<T>(serializedObject);
            }
        }

        /// <summary>
        /// Each call builds a new importer through the MvvmCross container, which supplies its
        /// constructor dependencies.
        /// </summary>
        public async void ImportSyrovioBtDataBase(Stream fileStream)
        {
            var dbImportService = MvvmCross.Mvx.IoCProvider.IoCConstruct<SyrovioBtDbImportService>();
            await ImportDataBase(fileStream, dbImportService);
        }

        public async void ImportLuxEyeDataBase(Stream fileStream)
        {
            var dbImportService = MvvmCross.Mvx.IoCProvider.IoCConstruct<LuxEyeDbImportService>();
            await ImportDataBase(fileStream, dbImportService);
        }

        /// <summary>
        /// The argument checks sit before the try, so a null argument throws instead of producing
        /// the failure alert. The steps run in a fixed order: admin check, confirmation, read and
        /// optional decryption, import, success alert; cancelling the confirmation or the password
        /// returns with no further alert.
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

                if (!await _userDialogs.ConfirmAsync(AppResources.ImportDatabaseMessage, AppResources.ImportDatabase, AppResources.Ok, AppResources.Cancel))
                {
                    return;
                }

                var dbBackupData = await GetDecryptedStreamContentAsync(fileStream);
                if (dbBackupData == null)
                {
                    // activity canceled or decryption aborted
                    return;
                }

                await dbBackupImportService.ImportDataFromDbBackupAsync(dbBackupData);
                _userDialogs.Alert(AppResources.DataBaseImportSuccessful);
            }
            catch (Exception exception)
            {
                _userDialogs.Alert(AppResources.DataBaseImportFailed);
                exception.TrackWarning(GetType().Name, nameof(ImportDataBase));
            }
        }

        /// <summary>
        /// Content counts as plain when its leading bytes already equal the SHA-1 of the rest;
        /// otherwise it is decrypted, and the decrypted bytes must have the same checksum-first
        /// layout. In both cases the prefix is dropped, so with a checksum size of 20, a 120-byte
        /// plain file yields 100 bytes of backup data.
        /// </summary>
        private async Task<byte[]> GetDecryptedStreamContentAsync(Stream stream)
        {
            var fileReadResult = await _fileStore.TryReadStreamAsBinaryAsync(stream);
            if (!fileReadResult.OperationSucceeded)
            {
                throw new IOException("Failed to read file");
            }

            var byteResult = fileReadResult.Result;
            if (!CheckSha1(byteResult))
            {
                // decrypt
                byteResult = await TryDecryptAsync(byteResult);
                if (byteResult == null)
                {
                    // activity canceled or decryption aborted
                    return null;
                }
            }
            // throw away SHA checksum and return the real content
            byteResult = byteResult.Skip(Constants.Cryptography.Sha1ResultByteSize).ToArray();

            return byteResult;
        }

        /// <summary>
        /// Loops until a result is reached. A thrown decryption error is treated as a wrong
        /// password and the user may try again. A decryption that succeeds but fails the checksum
        /// is reported as a corrupt backup and ends without another prompt.
        /// </summary>
        private async Task<byte[]> TryDecryptAsync(byte[] content)
        {
            while (true)
            {
                var passwordResult = await _userDialogs.PromptAsync(AppResources.DatabasePassword, string.Empty, AppResources.Ok, AppResources.Cancel, AppResources.Password, InputType.Password);

                if (!passwordResult.Ok)
                {
                    // user aborted password input
                    return null;
                }

                try
                {
                    var decryptedContent = _cryptographyService.Decrypt(content, passwordResult.Text);
                    if (CheckSha1(decryptedContent))
                    {
                        // successfully decrypted
                        return decryptedContent;
                    }
                    else
                    {
                        // if sha1 has not matched, then the backup is broken
                        _userDialogs.Alert(AppResources.DatabaseBackupCorrupt);
                        return null;
                    }
                }
                catch
                {
                    // decryption failed, continue with loop
                    if (!await _userDialogs.ConfirmAsync(AppResources.WrongPassword))
                    {
                        // Declining the retry leaves the loop and returns null, the same result as
                        // cancelling the password prompt.
                        break;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Splits the content into its first Sha1ResultByteSize bytes and the remainder, then
        /// compares the remainder's SHA-1 with that prefix.
        /// </summary>
        private bool CheckSha1(byte[] content)
        {
            // check if backup content is encrypted
            var checksum = content.Take(Constants.Cryptography.Sha1ResultByteSize);
            var dataContent = content.Skip(Constants.Cryptography.Sha1ResultByteSize).ToArray();

            return _cryptographyService.ComputeSha1(dataContent).SequenceEqual(checksum);
        }

        /// <summary>
        /// Returns true only in the admin build; elsewhere it shows the config-app-only alert and
        /// returns false, so every import stops before reading its stream.
        /// </summary>
        private bool CanImport()
        {
            if (Syrovio.IsAdminApp)
            {
                // doing stuff only in config app
                return true;
            }

            // only show alert when import activity is done in the connect app
            _userDialogs.Alert(AppResources.ImportOnlyInConfigApp, okText: AppResources.Ok);
            return false;
        }
    }
}
