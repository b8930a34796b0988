/*
 * Imports configurations from streams. Import and ImportFromDDStore are async and report success
 * as a bool, while ImportFamilyConfiguration runs synchronously and returns an EcgTuple.
 */
using Syrovio.TFTBackend.ConfigurationService.Contracts;
using Syrovio.TFTBackend.ConfigurationService.DataModel;
using System.IO;
using System.Threading.Tasks;

namespace Syrovio.TFTBackend.ImportService.Contracts
{
    public interface IImportService
    {
        Task<bool> Import(string fileName, Stream configurationStream);
        EcgTuple ImportFamilyConfiguration(Stream configurationStream);
        Task<bool> ImportFromDDStore(string fileName, Stream xmlStream, Stream pictureStream);
    }
}
