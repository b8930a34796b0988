/*
 * Imports profiles, controllers or whole databases from a caller-supplied stream, as synchronous
 * calls.
 */
using System.IO;

namespace Syrovio.Bt.Core.Contracts
{
    public interface IImportService
    {
        void ImportProfile(Stream fileStream);

        void ImportController(Stream fileStream);

        void ImportSyrovioBtDataBase(Stream fileStream);

        void ImportLuxEyeDataBase(Stream fileStream);
    }
}
