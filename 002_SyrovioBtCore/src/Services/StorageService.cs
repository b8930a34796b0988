/*
 * Checks, reads, writes and deletes text files in a "DaliEcoBT" subfolder of PCLStorage local
 * storage. A missing folder or file gives false or null rather than an exception. Writing creates
 * the folder when needed and replaces any existing file. Each method logs failures through
 * Logger.Current and rethrows the original exception.
 */
using Syrovio.Bt.Core.Contracts;
using PCLStorage;
using System;
using System.Threading.Tasks;
using Syrovio.Bt.Core.Helpers;

namespace Syrovio.Bt.Core.Services
{
    public class StorageService : IStorageService
    {
        private readonly ILogger _logger;
        /// <summary>
        /// The root folder is resolved once, when the instance is created.
        /// </summary>
        private readonly IFolder _rootFolder = FileSystem.Current.LocalStorage;
        private const string FolderName = "DaliEcoBT";

        public StorageService(ILogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Checks the folder first, so a missing folder returns false without creating it.
        /// </summary>
        public async Task<bool> CheckFileExistsAsync(string fileName)
        {
            try
            {
                if (await _rootFolder.CheckExistsAsync(FolderName) == ExistenceCheckResult.FolderExists)
                {
                    var folder = await _rootFolder.GetFolderAsync(FolderName);
                    return await folder.CheckExistsAsync(fileName) == ExistenceCheckResult.FileExists;
                }

                return false;
            }
            catch (Exception e)
            {
                Logger.Current.Exception($"Failed checking for existence the file {fileName}", e);
                throw;
            }
        }

        /// <summary>
        /// OpenIfExists creates the folder on the first write, and ReplaceExisting overwrites an
        /// older file of the same name.
        /// </summary>
        public async Task WriteFileAsync(string fileName, string content)
        {
            try
            {
                IFolder folder = await _rootFolder.CreateFolderAsync(FolderName, CreationCollisionOption.OpenIfExists);
                var file = await folder.CreateFileAsync(fileName, CreationCollisionOption.ReplaceExisting);
                await file.WriteAllTextAsync(content);
            }
            catch (Exception e)
            {
                Logger.Current.Exception($"Failed writing the file {fileName}", e);
                throw;
            }
        }

        /// <summary>
        /// Returns null for a missing folder or file, which callers can tell apart from an existing
        /// but empty file ("").
        /// </summary>
        public async Task<string> ReadFileAsync(string fileName)
        {
            try
            {
                if(await _rootFolder.CheckExistsAsync(FolderName)!=ExistenceCheckResult.FolderExists)
                {
                    return null;
                }


                IFolder folder = await _rootFolder.GetFolderAsync(FolderName);
                if (await folder.CheckExistsAsync(fileName)!=ExistenceCheckResult.FileExists)
                {
                    return null;
                }
            
                IFile file = await folder.GetFileAsync(fileName);
                var content = await file.ReadAllTextAsync();
                return content;
            }
            catch (Exception e)
            {
                Logger.Current.Exception($"Failed reading the file {fileName}", e);
                throw;
            }
        }

        /// <summary>
        /// Returns true only after a file found by CheckFileExistsAsync has been deleted. A missing
        /// file gives false.
        /// </summary>
        public async Task<bool> DeleteFileAsync(string fileName)
        {
            try
            {
                if (await CheckFileExistsAsync(fileName) == true)
                {
                    IFolder folder = await _rootFolder.GetFolderAsync(FolderName);
                    IFile file = await folder.GetFileAsync(fileName);
                    await file.DeleteAsync();

                    return true;
                }

                return false;
            }
            catch (Exception e)
            {
                Logger.Current.Exception($"Failed deleting the file {fileName}", e);
                throw;
            }
        }
    }
}
