using System;
using System.Collections.Generic;
using System.Linq;
using Syrovio.TFTBackend.FileService.Contracts;
using MvvmCross.Plugin.File;
using MvvmCross.Base;
using System.IO;

namespace Syrovio.TFTBackend.FileService
{
    /// <summary>
    /// Extension of MvxFileStore with fixed methods to avoid lock issues with the FileStream object.
    /// Check: ModuleInfoViewModel.cs SaveChangesAsync for issue description.
    /// </summary>
    public class FileService : IFileService
    {
        private IMvxFileStore _fileStore;
        private IMvxResourceLoader _resourceLoader;
        private const long Buffersize = 4096;

        public FileService(IMvxFileStore fileStore, IMvxResourceLoader resourceLoader)
        {
            _fileStore = fileStore;
            _resourceLoader = resourceLoader;
        }

        /// <summary>
        /// Copy content of inputstream to outputstream. In opposite to NativeFileStore.CopyFile()
        /// this method does not use FileStream objects but direclty uses the corresponding streams passed to the method.
        /// </summary>
        /// <param name="inputStream">Corresponding native stream object the content is taken from.</param>
        /// <param name="outputStream">Stream object the content is written to.</param>
        public void CopyFile(Stream inputStream, Stream outputStream)
        {
            inputStream.CopyTo(outputStream);
        }

        /// <summary>
        /// Returns the combined path of values. 
        /// </summary>
        public String CombinePath(params String[] values)
        {
            if(values.Length == 0)
            {
                return "";
            }

            String combinedPath = values[0];
            for(var i=1; i < values.Length; i++)
            {
                combinedPath = _fileStore.PathCombine(combinedPath, values[i]);
            }
            return combinedPath;
        }

        public void EnsureFolderExists(String resourceName)
        {
            _fileStore.EnsureFolderExists(resourceName);
        }

        /// <summary>
        /// Copy a resource to an external Stream
        /// </summary>
        public void CopyResource(String resourceName, Stream outStream)
        {
            if (_resourceLoader.ResourceExists(resourceName) == true)
            {
                _resourceLoader.GetResourceStream(resourceName, 
                        (inputStream) => 
                    {
                        this.CopyFile(inputStream, outStream);
                    }
                );
            }
        }

        /// <summary>
        /// Copy a resource to a file
        /// </summary>
        public void CopyResource(String resourceName, String fileName)
        {
            if(_resourceLoader.ResourceExists(resourceName) == true)
            {
                using (Stream outStream = _fileStore.OpenWrite(fileName))
                {
                    _resourceLoader.GetResourceStream(resourceName,
                            (inputStream) =>
                        {
                            this.CopyFile(inputStream, outStream);
                        }
                    );
                }
            }
        }

        /// <summary>
        /// Read contents out of a text file.
        /// </summary>
        /// <param name="fileName">Path to file.</param>
        /// <returns>Text file content.</returns>
        public String ReadTextFile(String fileName)
        {
            String text;
            
            if(_fileStore.Exists(fileName) == false)
            {
                Logger.Error("FileService.ReadTextFile: File " + fileName + " does not exist!");
                return String.Empty;
            }
            
            if(_fileStore.TryReadTextFile(fileName, out text) == true)
            {
                return text;
            }
            else
            {
                Logger.Error("FileService.ReadTextFile: Error reading file " + fileName + "!");
                return String.Empty;
            }
        }

        /// <summary>
        /// Read contents out of a binary file.
        /// </summary>
        /// <param name="fileName">Path to file.</param>
        /// <returns>Binary file content.</returns>
        public byte[] ReadBinaryFile(String fileName)
        {
            byte[] contents;

            if (_fileStore.Exists(fileName) == false)
            {
                Logger.Error("FileService.ReadBinaryFile: File " + fileName + " does not exist!");
                return new byte[0];
            }

            if (_fileStore.TryReadBinaryFile(fileName, out contents) == true)
            {
                return contents;
            }
            else
            {
                Logger.Error("FileService.ReadBinaryFile: Error reading file " + fileName + "!");
                return new byte[0];
            }
        }

        /// <summary>
        /// Write stream to a file
        /// </summary>
        /// <param name="inStream">Stream to read from</param>
        /// <param name="fileName">File to write to</param>
        public void CopyStreamToFile(Stream inStream, String fileName)
        {
            using (Stream outStream = _fileStore.OpenWrite(fileName))
            {
                this.CopyFile(inStream, outStream);
            }
        }

        /// <summary>
        /// Load filename as stream
        /// </summary>
        /// <param name="fileName">File to read from</param>
        /// <returns>stream of filename</returns>
        public Stream GetStreamFromFile(String fileName)
        {
            return _fileStore.OpenRead(fileName);
        }

        public void DeleteAllConfigurationFiles(String folderPath) 
        { 
            IEnumerable<String> files = _fileStore.GetFilesIn( folderPath );
            foreach( var file in files.Where( file => file.EndsWith(".xml", StringComparison.CurrentCultureIgnoreCase) || file.EndsWith(".png", StringComparison.CurrentCultureIgnoreCase) ) )
            {
                _fileStore.DeleteFile(file);
            }
        }

        public void DeleteFile(string fileName)
        {
            _fileStore.DeleteFile(fileName);
        }
    }
}
