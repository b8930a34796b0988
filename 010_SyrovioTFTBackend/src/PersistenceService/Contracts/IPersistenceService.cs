/*
 * Finds device configurations and imports or deletes them. SelectDevice resolves an EcgSelector,
 * the type that IProgrammingService.ReadDevice returns, to an EcgDeviceInfo.
 * GetDeviceConfiguration then turns that info into an EcgTuple synchronously.
 */
using Syrovio.TFTBackend.BaseTypes;
using Syrovio.TFTBackend.ConfigurationService.DataModel;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Syrovio.TFTBackend.PersistenceService.Contracts
{
    public interface IPersistenceService
    {
        Task<EcgDeviceInfo> SelectDevice(EcgSelector selector);

        Task<List<EcgDeviceInfo>> SelectGetAvailableOstrupConfigurations();

        EcgTuple GetDeviceConfiguration(EcgDeviceInfo ecgDeviceInfo);

        Task ImportConfiguration(string fileName, Stream xmlStream, Stream pictureStream);

        EcgTuple ImportFamilyConfiguration(Stream xmlStream, Stream pictureStream);

        Task DeleteConfiguration(int id);
    }
}
