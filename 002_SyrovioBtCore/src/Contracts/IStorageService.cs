/*
 * Checks, writes, reads and deletes named text files asynchronously; the check and delete calls
 * return a bool.
 */
using System.Threading.Tasks;

namespace Syrovio.Bt.Core.Contracts
{
    public interface IStorageService
    {
        Task<bool> CheckFileExistsAsync(string fileName);

        Task WriteFileAsync(string fileName, string content);

        Task<string> ReadFileAsync(string fileName);

        Task<bool> DeleteFileAsync(string fileName);
    }
}
