/*
 * Asynchronous existence check, text write, read and delete for files addressed by name.
 */
using System.Threading.Tasks;

namespace Syrovio.Xamarin.Core.Common.Contracts
{
    public interface IStorageService
    {
        Task<bool> CheckFileExistsAsync(string fileName);
        Task WriteFileAsync(string fileName, string content);
        Task<string> ReadFileAsync(string fileName);
        Task<bool> DeleteFileAsync(string fileName);
    }
}
