using System.Collections.Generic;
using Syrovio.TFTBackend.ConfigurationService.DataModel;

namespace Syrovio.TFTBackend.ConfigurationService.Contracts
{
    /// <summary>
    /// Holds the device description that is selected for the device on the reader, and reads others on request.
    /// </summary>
    public interface IConfigurationService
    {
        IConfiguration GetCurrentConfiguration();

        Dictionary<string, EcgProperty> GetConfigurationPropertyDictionary();

        Dictionary<string, OperatingMode> GetOperatingModesDictonary();

        IEnumerable<EcgProperty> GetConfigurationProperties();

        IEnumerable<EcgProperty> GetConfigurationPropertyForSerialNumber(IConfiguration configuration);

        Dictionary<string, EcgNFC3Constant> GetConfigurationNFC3ConstantDictionary();

        IConfiguration SelectConfiguration(EcgTuple ecgTuple);

        IConfiguration SelectConfigurationForSerialNumber(EcgTuple ecgTuple);

        IConfiguration SelectFamilyConfiguration(EcgTuple ecgTuple);

        void ResetConfiguration();
    }
}
