/*
 * Exposes a device's serial number, code and default config as read-only strings. Each is backed
 * by a string parameter from the factory, registered in the inherited Parameters collection and
 * read back through GetParameterValue.
 */
using Syrovio.Xamarin.Core.ControllerCommunication.BleParameters;

namespace Syrovio.Xamarin.Core.ControllerCommunication.Controller
{
    public class Production : ParameterSet<IProductionParameterSet>, IProductionParameterSet
    {
        public Production(IParameterFactory parameterFactory) :
            base(parameterFactory)
        {
            // Each key is nameof of its matching property, so renaming a property also renames its
            // key.
            Parameters.Add(nameof(DefaultConfig), parameterFactory.CreateParameter<string>(ProductionPropertyIds.DefaultConfig));
            Parameters.Add(nameof(SerialNumber), parameterFactory.CreateParameter<string>(ProductionPropertyIds.SerialNumber));
            Parameters.Add(nameof(Code), parameterFactory.CreateParameter<string>(ProductionPropertyIds.Code));
        }

        public string SerialNumber => GetParameterValue<string>(x => x.SerialNumber);

        public string Code => GetParameterValue<string>(x => x.Code);

        public string DefaultConfig => GetParameterValue<string>(x => x.DefaultConfig);
    }
}
