/*
 * Wraps file and embedded resource handling in synchronous calls. These cover copying between
 * streams, resources and files, reading text or bytes, deleting one file or all configuration
 * files, combining paths and ensuring that folders exist.
 */
using System.IO;

namespace Syrovio.TFTBackend.FileService.Contracts
{
    public interface IFileService
    {
        void CopyFile(Stream inStream, Stream outStream);

        void CopyResource(string resourceName, Stream outStream);

        void CopyResource(string resourceName, string fileName);

        void CopyStreamToFile(Stream inStream, string fileName);

        Stream GetStreamFromFile(string fileName);

        string ReadTextFile(string fileName);

        byte[] ReadBinaryFile(string fileName);

        void DeleteAllConfigurationFiles(string folderPath);

        void DeleteFile(string fileName);

        string CombinePath(params string[] values);

        void EnsureFolderExists(string resourceName);
    }
}
