/*
 * Exposes a controller's production data (serial number, code and default configuration) as
 * read-only strings, each registered under its interface member name and read back by the same
 * key.
 */
using Syrovio.Bt.Core.ControllerCommunication.BleParameters;

namespace Syrovio.Bt.Core.ControllerCommunication.Controller
{
    public class Production : ParameterSet<IProductionParameterSet>, IProductionParameterSet
    {
        public Production(IParameterFactory parameterFactory)
            : base(parameterFactory)
        {
            // Each parameter is created with only a property id and the string type; no initial
            // value is given.
            Parameters.Add(nameof(IProductionParameterSet.DefaultConfig), parameterFactory.CreateParameter<string>(ProductionPropertyIds.DefaultConfig));
            Parameters.Add(nameof(IProductionParameterSet.SerialNumber), parameterFactory.CreateParameter<string>(ProductionPropertyIds.SerialNumber));
            Parameters.Add(nameof(IProductionParameterSet.Code), parameterFactory.CreateParameter<string>(ProductionPropertyIds.Code));

        }
        public string SerialNumber => GetParameterValue(x => x.SerialNumber);

        public string Code => GetParameterValue(x => x.Code);

        public string DefaultConfig => GetParameterValue(x => x.DefaultConfig);
    }
}
