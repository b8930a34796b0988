/*
 * Reads a named file from a given folder and returns its bytes.
 */
using Syrovio.Bt.Core.Models;

namespace Syrovio.Bt.Core.Contracts
{
    public interface IFileLoaderService
    {
        byte[] GetFileAsBytes(string fileFolder, string fileName);
    }
}
