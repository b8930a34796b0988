/*
 * Stores text files in one fixed subfolder of PCLStorage's local app storage and offers existence
 * checks, writes, reads and deletes by file name. Each call finds the folder again from the root,
 * so no folder or file handle is kept between calls. A missing folder or file gives false or null
 * rather than an exception. Any other failure is logged through the static Logger and then
 * rethrown.
 */
using System;

using System.Threading.Tasks;
using Syrovio.Xamarin.Core.Common.Contracts;
using PCLStorage;

namespace Syrovio.Xamarin.Core.Common.Services
{
    public class StorageService : IStorageService
    {
        private readonly ILogger _logger;
        private const string FolderName = "DaliEcoBT";
        /// <summary>
        /// This is read at construction, so PCLStorage's FileSystem.Current must already be usable
        /// when the service is created.
        /// </summary>
        private readonly IFolder _rootFolder = FileSystem.Current.LocalStorage;

        public StorageService(ILogger logger)
        {
            _logger = logger;
        }

        public async Task<bool> CheckFileExistsAsync(string fileName)
        {
            try
            {
                // The folder is checked first because looking inside a folder that does not exist
                // would throw instead of reporting the file as absent.
                if (await _rootFolder.CheckExistsAsync(FolderName) == ExistenceCheckResult.FolderExists)
                {
                    IFolder folder = await _rootFolder.GetFolderAsync(FolderName);
                    return await folder.CheckExistsAsync(fileName) == ExistenceCheckResult.FileExists;
                }

                return false;
            }
            catch (Exception ex)
            {
                Logger.Current.Exception($"Failed checking for existence the file {fileName}", ex);
                // A bare throw keeps the original stack trace for the caller after the failure has
                // been logged.
                throw;
            }
        }

        public async Task WriteFileAsync(string fileName, string content)
        {
            try
            {
                IFolder folder = await _rootFolder.CreateFolderAsync(FolderName, CreationCollisionOption.OpenIfExists);
                // ReplaceExisting means the new content replaces any earlier file of that name
                // rather than being appended to it.
                IFile file = await folder.CreateFileAsync(fileName, CreationCollisionOption.ReplaceExisting);
                await file.WriteAllTextAsync(content);
            }
            catch (Exception ex)
            {
                Logger.Current.Exception($"Failed writing the file {fileName}", ex);
                throw;
            }
        }

        public async Task<string> ReadFileAsync(string fileName)
        {
            try
            {
                //Check if the folder exists
                if (await _rootFolder.CheckExistsAsync(FolderName) != ExistenceCheckResult.FolderExists)
                {
                    // Null stands for a missing file here; an existing empty file returns an empty
                    // string instead.
                    return null;
                }

                //Get the folder
                IFolder folder = await _rootFolder.GetFolderAsync(FolderName);

                // Check if file exists
                if (await folder.CheckExistsAsync(fileName) != ExistenceCheckResult.FileExists)
                {
                    return null;
                }

                // Get file
                IFile file = await folder.GetFileAsync(fileName);

                // Read from file
                string text = await file.ReadAllTextAsync();

                return text;
            }
            catch (Exception ex)
            {
                Logger.Current.Exception($"Failed reading the file {fileName}", ex);
                throw;
            }
        }

        public async Task<bool> DeleteFileAsync(string fileName)
        {
            try
            {
                // Going through CheckFileExistsAsync means a missing folder or file returns false
                // without throwing.
                if (await CheckFileExistsAsync(fileName))
                {
                    IFolder folder = await _rootFolder.GetFolderAsync(FolderName);
                    IFile file = await folder.GetFileAsync(fileName);
                    await file.DeleteAsync();

                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                Logger.Current.Exception($"Failed deleting the file {fileName}", ex);
                throw;
            }
        }
    }
}
