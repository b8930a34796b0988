/*
 * Prepares content for sharing: serialized profiles and controllers, HTML text, or a hash-prefixed
 * and optionally encrypted copy of the database. Each item is written as a file into a folder that
 * the subclass chooses. The public methods build the content, CreateTemporaryFileAsync writes it,
 * and the private ShareFile and ShareFiles turn a Shared kind into the MIME type, subject, text
 * and title. These values are then passed to the abstract overloads that perform the platform
 * share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Syrovio.Xamarin.Core.Common.Contracts;
using Syrovio.Xamarin.Core.Common.Utils;
using Syrovio.Xamarin.Core.Contracts;
using Syrovio.Xamarin.Core.Contracts.Persistence;
using Syrovio.Xamarin.Core.ControllerCommunication.Controller.Configuration;
using MvvmCross.Plugins.File;
using System.Text;
using System.Threading;
using Syrovio.Xamarin.Core.ControllerCommunication.Controller;
using Syrovio.Xamarin.Core.Utils;

namespace Syrovio.Xamarin.Core.Services
{
    public abstract class ShareServiceBase : IShareService
    {
        // Shared Types
        protected internal enum Shared
        {
            /// <summary>
            /// None has no sharing behaviour; ShareFile throws when it receives it.
            /// </summary>
            None,
            Html,
            FullDB,
            Profile,
            Controller
        }

        protected const string HtmlContent = "application/html";
        protected const string BinaryContent = "application/octet-stream";

        /// <summary>
        /// This field is typed as the concrete store base class, and the constructor rejects any
        /// store that is not one.
        /// </summary>
        protected readonly MvxFileStoreBase _fileStore;
        protected readonly IConnectionProvider _connectionProvider;
        protected readonly ICryptographyService _cryptographyService;

        protected abstract string GetSharedFilesFolderPath();
        protected abstract void ShareFile(string filePath, string mimeType, string subject, string text, string title);
        protected abstract void ShareFiles(IList<string> filesPaths, string mimeType, string subject, string text, string title);

        protected ShareServiceBase(IMvxFileStore fileStore, IConnectionProvider connectionProvider, ICryptographyService cryptographyService)
        {
            if (fileStore == null)
            {
                throw new ArgumentNullException(nameof(fileStore));
            }
            if (connectionProvider == null)
            {
                throw new ArgumentNullException(nameof(connectionProvider));
            }
            if (cryptographyService == null)
            {
                throw new ArgumentNullException(nameof(cryptographyService));
            }

            // The "as" cast yields null for stores of other types, which turns into the
            // ArgumentException below.
            _fileStore = fileStore as MvxFileStoreBase;
            if (_fileStore == null)
            {
                throw new ArgumentException($"The parameter '{nameof(fileStore)}' must be a sub-class of the abstract class {nameof(MvxFileStoreBase)}.", nameof(fileStore));
            }

            _connectionProvider = connectionProvider;
            _cryptographyService = cryptographyService;
        }

        public async Task ShareProfilesAsync(IList<Configuration> profiles)
        {
            // A null or empty list returns without writing or sharing anything.
            if (profiles == null || profiles.Count == 0) { return; }

            var profilesToShare = new List<string>(profiles.Count);
            foreach (var profile in profiles)
            {
                var profileString = SerializeObject(profile);
                var profileToShareName = GetProfileFilename(profile.Name);
                var profileFilePath = await CreateTemporaryFileAsync(profileToShareName, profileString);
                profilesToShare.Add(profileFilePath);
            }
            ShareFiles(profilesToShare, Shared.Profile);
        }

        private static string GetProfileFilename(string profileName)
        {
            // Spaces left by the helper are stripped before the extension is added.
            return profileName.GetHumanReadableFileName().Replace(" ", string.Empty) + ".osrambtprofile";
        }

        public async Task ShareControllersAsync(IList<ControllerInfo> controllers)
        {
            if (controllers == null || controllers.Count == 0) { return; }

            var controllersToShare = new List<string>(controllers.Count);
            foreach (var controller in controllers)
            {
                var profileString = SerializeObject(controller);
                var controllerToShareName = GetControllerFilename(controller, controllers);
                var controllerFilePath = await CreateTemporaryFileAsync(controllerToShareName, profileString);
                controllersToShare.Add(controllerFilePath);
            }
            ShareFiles(controllersToShare, Shared.Controller);
        }

        /// <summary>
        /// Counts the earlier entries that have the same Name but a different SerialNumber,
        /// stopping at the first entry whose serial matches. For the list A(s1), A(s2), A(s3) this
        /// gives "A.osrambtcontroller", "A(1).osrambtcontroller" and "A(2).osrambtcontroller", so
        /// controllers with the same name are written to different files.
        /// </summary>
        private static string GetControllerFilename(ControllerInfo controller, IList<ControllerInfo> controllers)
        {
            string controllerName = controller.Name;
            int count = 0;
            foreach (ControllerInfo c in controllers)
            {
                if (c.Name == controller.Name)
                {
                    if (c.SerialNumber == controller.SerialNumber)
                        break;
                    count++;
                }
            }
            if (count > 0)
                controllerName = controllerName + "(" + count + ")";
            return controllerName + ".osrambtcontroller";
        }

        public async Task ShareHtmlPageAsync(string html, string fileName)
        {
            // The HTML is written as UTF-8 under the given fileName, with no extension added.
            ShareFile(await CreateTemporaryFileAsync(fileName, html), Shared.Html);
        }

        /// <summary>
        /// Only the emptiness of filename and the export name depend on it. The bytes always come
        /// from the provider's DbPath, so "backup" becomes "backup.osrambtdb" holding the current
        /// database.
        /// </summary>
        public async Task ShareDbAsync(string filename, string password)
        {
            var dbContents = await ReadAndEncryptFileAsync(filename, password, CancellationToken.None);

            // A null result means filename was empty or the read failed; in that case nothing is
            // shared and no error is raised.
            if (dbContents == null) { return; }

            var backupExportFilename = filename + ".osrambtdb";
            var backupExportFilePath = await CreateTemporaryFileAsync(backupExportFilename, dbContents);
            ShareFile(backupExportFilePath, Shared.FullDB);
        }

        /// <summary>
        /// Rejects a blank path, then picks the share arguments by kind. Html sets only the MIME
        /// type and leaves subject, text and title empty. The other kinds use octet-stream and
        /// build their texts from the bare file name.
        /// </summary>
        private void ShareFile(string filePath, Shared sharedContentType)
        {
            if (string.IsNullOrWhiteSpace(filePath))
            {
                throw new ArgumentException($"Invalid {nameof(filePath)}", nameof(filePath));
            }

            var filename = System.IO.Path.GetFileName(filePath);
            string mimeType = string.Empty;
            string subject = string.Empty;
            string text = string.Empty;
            string title = string.Empty;
            switch (sharedContentType)
            {
                case Shared.None: throw new ArgumentException($"{nameof(sharedContentType)} is not specified!", nameof(sharedContentType));
                case Shared.Html:
                    mimeType = HtmlContent;
                    break;
                case Shared.FullDB:
                    mimeType = BinaryContent;
                    subject = filename;
                    title = "Share LUXeye Database ...";
                    text = $"Share '{filename}'";
                    break;
                case Shared.Profile:
                    mimeType = BinaryContent;
                    subject = $"LUXeye profile '{filename}'";
                    title = "Share LUXeye Profile ...";
                    text = $"Share '{filename}'";
                    break;
                case Shared.Controller:
                    mimeType = BinaryContent;
                    subject = $"LUXeye Controller '{filename}'";
                    title = "Share LUXeye Controller ...";
                    text = $"Share '{filename}'";
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(sharedContentType), sharedContentType, "Unknown type of content to share.");
            }

            ShareFile(filePath, mimeType, subject, text, title);
        }

        /// <summary>
        /// Only Profile and Controller lists are accepted. Both get the same MIME type, title and
        /// count-based text, so three files give "Share 3 files".
        /// </summary>
        private void ShareFiles(IList<string> filePaths, Shared sharedContentType)
        {
            if (filePaths == null) { throw new ArgumentNullException(nameof(filePaths)); }
            if (filePaths.Count == 0) { throw new ArgumentException(nameof(filePaths)); }
            if (sharedContentType != Shared.Profile && sharedContentType != Shared.Controller)
            {
                throw new InvalidOperationException("Can share only multiple profiles");
            }

            ShareFiles(filePaths, mimeType: BinaryContent, subject: string.Empty, text: $"Share {filePaths.Count} files", title: "Share LUXeye Profiles...");
        }

        /// <summary>
        /// Builds the export buffer by putting the ComputeSha1 result of the database bytes in
        /// front of those bytes. The whole buffer is encrypted only when a non-empty password is
        /// given; a null or empty password returns it unencrypted.
        /// </summary>
        private async Task<byte[]> ReadAndEncryptFileAsync(string filename, string password, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (string.IsNullOrEmpty(filename)) { return null; }
            // The path comes from the connection provider; the filename argument is not used to
            // locate the file.
            var backupExportContentsResult = await _fileStore.TryReadBinaryFileAsync(_connectionProvider.DbPath, cancellationToken);
            if (!backupExportContentsResult.OperationSucceeded) { return null; }

            var dbContents = backupExportContentsResult.Result;
            var sha1Data = _cryptographyService.ComputeSha1(dbContents);
            byte[] backupExportContents = sha1Data.Concat(dbContents).ToArray();
            return string.IsNullOrEmpty(password)
                ? backupExportContents
                : _cryptographyService.Encrypt(backupExportContents, password);
        }

        private Task<string> CreateTemporaryFileAsync(string fileName, string fileContent)
        {
            // Text content is stored as UTF-8 bytes before it is written.
            var contents = Encoding.UTF8.GetBytes(fileContent);
            return CreateTemporaryFileAsync(fileName, contents);
        }

        private async Task<string> CreateTemporaryFileAsync(string fileName, byte[] contents)
        {
            var sharedFileFolder = GetSharedFilesFolderPath();
            // The share folder is ensured on every write, so its first use needs no separate
            // setup.
            _fileStore.EnsureFolderExists(sharedFileFolder);
            var filePath = System.IO.Path.Combine(sharedFileFolder, fileName);
            await _fileStore.WriteFileAsync(filePath, contents);
            return filePath;
        }

        private static string SerializeObject<T>(T obj)
        {
            return DataContractSerializerHelper.SerializeToString(obj);
        }
    }
}
