/*
 * Writes profiles, controllers, an HTML page or the database into a folder chosen by a platform
 * subclass, then hands the file paths to that subclass's share methods. Profiles and controllers
 * are serialized to strings with DataContractSerializerHelper and stored as UTF-8. The database is
 * read from the connection provider's DbPath, prefixed with its ComputeSha1 result and encrypted
 * when a password is given. The private ShareFile and ShareFiles pick the MIME type, subject,
 * title and text for each kind of content, then call the abstract overloads. Subclasses supply the
 * folder path and those two overloads.
 */
using MvvmCross.Plugin.File;
using Syrovio.Bt.Core.ControllerCommunication.Controller.Configuration;
using Syrovio.Bt.Core.Contracts;
using Syrovio.Bt.Core.Contracts.Persistence;
using Syrovio.Bt.Core.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Syrovio.Bt.Core.ControllerCommunication.Controller;

namespace Syrovio.Bt.Core.Services
{
    public abstract class ShareServiceBase : IShareService
    {
        /// <summary>
        /// Kind of content being shared; it selects the labels in ShareFile and ShareFiles. None is
        /// rejected with an exception.
        /// </summary>
        protected internal enum Shared
        {
            None = 0,
            Html,
            FullDB,
            Profile,
            Controller
        }

        protected const string HtmlContent = "application/html";
        protected const string BinaryContent = "application/octet-stream";

        /// <summary>
        /// Never null after construction, because the constructor throws for any store that does
        /// not derive from MvxFileStoreBase.
        /// </summary>
        protected readonly MvxFileStoreBase _fileStore;

        protected readonly IConnectionProvider _connectionProvider;
        protected readonly ICryptographyService _cryptographyService;

        protected ShareServiceBase(IMvxFileStore fileStore, IConnectionProvider connectionProvider, ICryptographyService cryptographyService)
        {
            if (fileStore == null)
            {
                throw new ArgumentNullException("fileStore");
            }
            if (connectionProvider == null)
            {
                throw new ArgumentNullException("connectionProvider");
            }
            if (cryptographyService == null)
            {
                throw new ArgumentNullException("cryptographyService");
            }

            // The "as" cast yields null for other IMvxFileStore implementations, and the check
            // below turns that into an ArgumentException.
            _fileStore = fileStore as MvxFileStoreBase;
            if (_fileStore == null)
            {
                throw new ArgumentException("The parameter 'fileStore' must be a sub-class of the abstract class MvxFileStoreBase.", "fileStore");
            }

            _connectionProvider = connectionProvider;
            _cryptographyService = cryptographyService;
        }
        /// <summary>
        /// A null or empty list returns without sharing anything. All files are written, one after
        /// another, before one multi-file share.
        /// </summary>
        public async Task ShareProfilesAsync(IList<Configuration> profiles)
        {
            if (profiles == null || profiles.Count == 0) return;

            var profilesToShare = new List<string>(profiles.Count);
            // Names are compared case-insensitively, so profiles named "Office" and "office" count
            // as a clash.
            var usedFileNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            foreach (var profile in profiles)
            {
                string serializedProfile = SerializeObject(profile);

                var fileName = GetProfileFilename(profile.Name);
                // Adds an increasing suffix until the name is unused. Three profiles named
                // "Office" become Office.osrambtprofile, Office(1).osrambtprofile and
                // Office(2).osrambtprofile.
                for (var i = 1; usedFileNames.Contains(fileName); i++)
                {
                    fileName = GetProfileFilename($"{profile.Name}({i})");
                }
                usedFileNames.Add(fileName);
                var filePath = await CreateTemporaryFileAsync(fileName, serializedProfile);
                profilesToShare.Add(filePath);
            }

            ShareFiles(profilesToShare, Shared.Profile);
        }

        private static string GetProfileFilename(string profileName)
        {
            var normedName = Utils.Utils.GetHumanReadableFileName(profileName);
            // Spaces are removed after GetHumanReadableFileName runs, so "My Profile" loses its
            // space before the extension is added.
            return $"{normedName.Replace(" ",string.Empty)}.osrambtprofile";
        }

        /// <summary>
        /// Unlike profiles, no set of used names is kept here. The suffix comes from
        /// GetControllerFilename, based on the controller's place in the list.
        /// </summary>
        public async Task ShareControllersAsync(IList<ControllerInfo> controllers)
        {
            if (controllers == null || controllers.Count == 0) return;

            var controllersToShare = new List<string>(controllers.Count);

            foreach (var controller in controllers)
            {
                string serializedController = SerializeObject(controller);

                var fileName = GetControllerFilename(controller, controllers);
                var filePath = await CreateTemporaryFileAsync(fileName, serializedController);
                controllersToShare.Add(filePath);
            }

            ShareFiles(controllersToShare, Shared.Controller);
        }

        /// <summary>
        /// The suffix counts the same-named controllers that appear before the first entry with
        /// this serial number. For [A sn1, A sn2, A sn3] the names are A, A(1) and A(2). Two
        /// entries with equal name and serial get the same name. Names are compared
        /// case-sensitively, and spaces are kept.
        /// </summary>
        private static string GetControllerFilename(ControllerInfo controller, IList<ControllerInfo> controllers)
        {
            var normedName = Utils.Utils.GetHumanReadableFileName(controller.Name);
            var count = 0;
            foreach (var controllerInfo in controllers)
            {
                if (controllerInfo.Name == controller.Name)
                {
                    if (controllerInfo.SerialNumber == controller.SerialNumber)
                        break;
                    count++;
                }
            }

            if (count > 0)
            {
                normedName += $"({count})";
            }

            return $"{normedName}.osrambtcontroller";
        }

        /// <summary>
        /// fileName is used exactly as given, with no extension added.
        /// </summary>
        public async Task ShareHtmlPageAsync(string html, string fileName)
        {
            var filePath = await CreateTemporaryFileAsync(fileName, html);

            ShareFile(filePath, Shared.Html);
        }

        /// <summary>
        /// The bytes always come from the connection provider's DbPath. filename only names the
        /// shared file and must be non-empty. A null buffer, from an empty name or a failed read,
        /// ends the call without sharing.
        /// </summary>
        public async Task ShareDbAsync(string filename, string password)
        {
            var buffer = await ReadAndEncryptFileAsync(filename, password);
            if (buffer == null) return;

            // For example, "backup" is shared as "backup.osrambtdb".
            var shareFilename = $"{filename}.osrambtdb";
            var filePath = await CreateTemporaryFileAsync(shareFilename, buffer);

            ShareFile(filePath, Shared.FullDB);
        }


        /// <summary>
        /// Only Html sets nothing but the MIME type. The other kinds also get a subject, title and
        /// text built from the file name, and any label left unset is passed on as an empty string.
        /// </summary>
        private void ShareFile(string filePath, Shared sharedContentType)
        {
            if (String.IsNullOrWhiteSpace(filePath))
            {
                throw new ArgumentException("Invalid filePath", "filePath");
            }

            var fileName = System.IO.Path.GetFileName(filePath);

            var mimeType = String.Empty;
            var subject = String.Empty;
            var text = String.Empty;
            var title = String.Empty;
            switch (sharedContentType)
            {
                    case Shared.None:
                        throw new ArgumentException("sharedContentType is not specified!", "sharedContentType");

                    case Shared.Html:
                        mimeType = HtmlContent;
                        break;

                    case Shared.FullDB:
                        mimeType = BinaryContent;
                        subject = fileName;
                        title = "Share SyrovioBT Database ...";
                        text = $"Share '{fileName}'";
                        break;

                    case Shared.Profile:
                        mimeType = BinaryContent;
                        subject = $"SyrovioBT profile '{fileName}'";
                        title = "Share SyrovioBT Profile ...";
                        text = $"Share '{fileName}'";
                        break;

                    case Shared.Controller:
                        mimeType = BinaryContent;
                        subject = $"SyrovioBT Controller '{fileName}'";
                        title = "Share SyrovioBT Controller ...";
                        text = $"Share '{fileName}'";
                        break;

                    default:
                        throw new ArgumentOutOfRangeException("sharedContentType", sharedContentType, "Unknown type of content to share.");
            }

            ShareFile(filePath, mimeType, subject, text, title);
        }

        /// <summary>
        /// Accepts only Profile and Controller. Both use the same labels, with a profiles title and
        /// an empty subject. Three files give the text "Share 3 files".
        /// </summary>
        private void ShareFiles(IList<string> filePaths, Shared sharedContentType)
        {
            if (filePaths == null)
            {
                throw new ArgumentNullException("filePaths");
            }
            if (filePaths.Count == 0)
            {
                throw new ArgumentException("filePaths");
            }
            if(sharedContentType!=Shared.Profile && sharedContentType != Shared.Controller)
            {
                throw new InvalidOperationException("Can share only multiple profiles");
            }

            var mimeType = BinaryContent;
            var subject = String.Empty;
            var title = "Share SyrovioBT Profiles...";
            var text = $"Share {filePaths.Count} files";

            ShareFiles(filePaths, mimeType, subject, text, title);
        }

        /// <summary>
        /// Returns null when the name is empty or the read does not succeed. Otherwise the result
        /// is the hash bytes followed by the file bytes, encrypted only when the password is
        /// non-empty.
        /// </summary>
        private async Task<byte[]> ReadAndEncryptFileAsync(string filename, string password, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (String.IsNullOrEmpty(filename))
            {
                return null;
            }

			var data = await _fileStore.TryReadBinaryFileAsync(_connectionProvider.DbPath, cancellationToken);
            if (!data.OperationSucceeded) return null;

            var fileData = data.Result;

            // The ComputeSha1 result of the raw bytes comes first and the unchanged file data
            // follows.
            var fileContent = _cryptographyService.ComputeSha1(fileData).Concat(fileData).ToArray();

            return String.IsNullOrEmpty(password) ? fileContent : _cryptographyService.Encrypt(fileContent, password);
        }

        /// <summary>
        /// Encodes the text as UTF-8 and reuses the byte-array overload.
        /// </summary>
        private Task<string> CreateTemporaryFileAsync(string fileName, string fileContent)
        {
            var buffer = Encoding.UTF8.GetBytes(fileContent);
            return CreateTemporaryFileAsync(fileName, buffer);
        }


        /// <summary>
        /// Creates the shared folder if needed, writes the bytes there under fileName and returns
        /// the combined full path for the share call.
        /// </summary>
        private async Task<string> CreateTemporaryFileAsync(string fileName, byte[] contents)
        {
            var sharedFilesFolder = GetSharedFilesFolderPath();
            _fileStore.EnsureFolderExists(sharedFilesFolder);
            var filePath = System.IO.Path.Combine(sharedFilesFolder, fileName);
            await _fileStore.WriteFileAsync(filePath, contents);
            return filePath;
        }

        /// <summary>
        /// Platform hooks: the folder that receives the temporary files, and the single-file and
        /// multi-file share actions.
        /// </summary>
        protected abstract string GetSharedFilesFolderPath();
        protected abstract void ShareFile(string filePath, string mimeType, string subject, string text, string title);
        protected abstract void ShareFiles(IList<string> filesPaths, string mimeType, string subject, string text, string title);

        /// <summary>
        /// All profile and controller files share this one serialization format.
        /// </summary>
        private static string SerializeObject<T>(T obj)
        {
            return DataContractSerializerHelper.SerializeToString(obj);
        }
    }
}
